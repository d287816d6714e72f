/*
 * The result of one step: position, velocity, and whether a collision happened.
 */
namespace BNB;

public struct PhysicsMoveStep
{
	public Vector3 Position;
	public Vector3 Velocity;
	public bool Collided;
}
