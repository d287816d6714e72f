/*
 * Levels of audibility, ordered from None at zero through Local to Global.
 */
namespace BNB;

public enum Audibility
{
	None,
	Local,
	Global
}
