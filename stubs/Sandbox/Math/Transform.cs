// Stand-in for the engine's position/rotation/scale value type.
public struct Transform : IEquatable<Transform>
{
	public Vector3 Position;
	public Rotation Rotation;
	// Stored offset by one so default(Transform) has scale 1.
	Vector3 scaleMinusOne;
	public Vector3 Scale { readonly get => scaleMinusOne + 1f; set => scaleMinusOne = value - 1f; }

	public Transform() { Position = Vector3.Zero; Rotation = Rotation.Identity; scaleMinusOne = Vector3.Zero; }
	public Transform( Vector3 position ) : this() { Position = position; }
	public Transform( Vector3 position, Rotation rotation ) : this() { Position = position; Rotation = rotation; }
	public Transform( Vector3 position, Rotation rotation, Vector3 scale ) : this() { Position = position; Rotation = rotation; Scale = scale; }

	public static readonly Transform Zero = new();

	public readonly Vector3 PointToWorld( Vector3 local ) => Position + Rotation * (local * Scale);
	public readonly Vector3 PointToLocal( Vector3 world ) => Rotation.Inverse * (world - Position) / Scale;

	/// <summary>A transform given relative to this one, made world.</summary>
	public readonly Transform ToWorld( Transform local ) => new( PointToWorld( local.Position ), Rotation * local.Rotation, Scale * local.Scale );
	/// <summary>A world transform, made relative to this one.</summary>
	public readonly Transform ToLocal( Transform world ) => new( PointToLocal( world.Position ), Rotation.Inverse * world.Rotation, world.Scale / Scale );

	public readonly Transform WithPosition( Vector3 p ) => new( p, Rotation, Scale );
	public readonly Transform WithRotation( Rotation r ) => new( Position, r, Scale );

	public readonly bool Equals( Transform o ) => Position == o.Position && Rotation == o.Rotation && Scale == o.Scale;
	public override readonly bool Equals( object obj ) => obj is Transform o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( Position, Rotation, Scale );
	public override readonly string ToString() => $"pos {Position} rot {Rotation} scale {Scale}";
}
