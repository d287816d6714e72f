/*
 * Ways a navigation link can be traversed, from walking to building.
 */
namespace BNB;

public enum NavConnectionType
{
	Walk,
	JumpUp,
	JumpHorizontal,
	DropDown,
	Teleport,
	Dig,
	Build
}
