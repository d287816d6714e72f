// Stand-in for the outside character controller: a plain kinematic box mover with gravity.
using Sandbox;

namespace ShrimpleCharacterController;

public class ShrimpleCharacterController : Component
{
	[Property] public float Radius { get; set; } = 16;
	[Property] public float Height { get; set; } = 72;
	[Property] public bool Gravity { get; set; } = true;
	[Property] public float GravityScale { get; set; } = 1;
	/// <summary>How fast (units/s²) the horizontal velocity turns into WishVelocity on the ground.</summary>
	[Property] public float GroundAcceleration { get; set; } = 1500;
	[Property] public float AirAcceleration { get; set; } = 300;

	/// <summary>Wanted horizontal velocity; its z is ignored.</summary>
	public Vector3 WishVelocity { get; set; }
	public Vector3 Velocity { get; set; }
	public bool IsOnGround { get; private set; }

	/// <summary>Adds velocity at once and leaves the ground.</summary>
	public void Punch( in Vector3 amount )
	{
		Velocity += amount;
		IsOnGround = false;
	}

	/// <summary>One step of Time.Delta: gravity, acceleration toward WishVelocity, move, push out of solids.</summary>
	public void Move()
	{
		var dt = Time.Delta;
		if ( dt <= 0 ) return;

		var v = Velocity;
		if ( Gravity && !IsOnGround ) v += Vector3.Down * ScenePhysics.GravityAcceleration * GravityScale * dt;
		var horizontal = v.WithZ( 0 );
		var toWish = WishVelocity.WithZ( 0 ) - horizontal;
		var maxChange = (IsOnGround ? GroundAcceleration : AirAcceleration) * dt;
		if ( toWish.Length > maxChange ) toWish = toWish.Normal * maxChange;
		v = (horizontal + toWish).WithZ( IsOnGround && v.z < 0 ? 0 : v.z );

		var solids = Scene.GetAllComponents<Collider>().Where( c => !c.IsTrigger && !c.IsDynamic && !Own( c ) ).ToList();
		var motion = v * dt;
		int steps = Math.Clamp( (int)MathF.Ceiling( motion.Length / Radius ), 1, 32 );
		var grounded = false;
		for ( int i = 0; i < steps; i++ )
		{
			WorldPosition += motion / steps;
			foreach ( var c in solids )
			{
				var b = Bounds;
				var other = c.WorldBounds;
				if ( !b.Overlaps( other ) ) continue;
				var (normal, depth) = PushOut( b, other );
				if ( depth <= 0 ) continue;
				WorldPosition += normal * depth;
				var into = Vector3.Dot( v, normal );
				if ( into < 0 ) v -= normal * into;
				if ( normal.z > 0.5f ) grounded = true;
			}
		}

		// Still on the ground when a solid top is right under the feet.
		if ( !grounded && v.z <= 0 )
		{
			var probe = Bounds;
			probe.Mins.z -= 1;
			grounded = solids.Any( c => c.WorldBounds.Overlaps( probe ) && c.WorldBounds.Maxs.z <= probe.Mins.z + 2 );
		}

		IsOnGround = grounded;
		Velocity = grounded && v.z < 0 ? v.WithZ( 0 ) : v;
	}

	BBox Bounds => new( WorldPosition + new Vector3( -Radius, -Radius, 0 ), WorldPosition + new Vector3( Radius, Radius, Height ) );

	bool Own( Collider c )
	{
		for ( var p = c.GameObject; p is not null; p = p.Parent )
			if ( p == GameObject ) return true;
		return false;
	}

	/// <summary>Smallest axis move that takes a out of b.</summary>
	static (Vector3 Normal, float Depth) PushOut( BBox a, BBox b ) => new (Vector3, float)[]
	{
		(Vector3.Up, b.Maxs.z - a.Mins.z), (Vector3.Down, a.Maxs.z - b.Mins.z),
		(Vector3.Forward, b.Maxs.x - a.Mins.x), (Vector3.Backward, a.Maxs.x - b.Mins.x),
		(Vector3.Left, b.Maxs.y - a.Mins.y), (Vector3.Right, a.Maxs.y - b.Mins.y),
	}.MinBy( c => c.Item2 );
}
