/*
 * Two ways a physics object may rotate: Towards or Roll.
 */
namespace BNB;

public enum PhysicsRotationMode
{
	Towards,
	Roll
}
