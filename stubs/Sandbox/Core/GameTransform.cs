// Stand-in for the engine's GameObject.Transform accessor.
namespace Sandbox;

public sealed class GameTransform
{
	readonly GameObject go;
	internal GameTransform( GameObject go ) => this.go = go;

	public Vector3 Position { get => go.WorldPosition; set => go.WorldPosition = value; }
	public Rotation Rotation { get => go.WorldRotation; set => go.WorldRotation = value; }
	public global::Transform World { get => go.WorldTransform; set => go.WorldTransform = value; }
	public global::Transform Local { get => go.LocalTransform; set => go.LocalTransform = value; }

	/// <summary>Nothing is interpolated here.</summary>
	public void ClearInterpolation() { }
}
