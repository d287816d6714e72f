// Stand-in for the engine's colliders: boxes and spheres tested by their bounds.
namespace Sandbox;

public abstract class Collider : Component
{
	/// <summary>Never moved by physics, even with a Rigidbody above it.</summary>
	[Property] public bool Static { get; set; }
	[Property] public bool IsTrigger { get; set; }

	/// <summary>The Rigidbody on this object or the nearest ancestor with one.</summary>
	public Rigidbody Rigidbody
	{
		get
		{
			for ( var go = GameObject; go is not null; go = go.Parent )
				if ( go.Components.Get<Rigidbody>() is { } rb ) return rb;
			return null;
		}
	}

	/// <summary>Moved by a Rigidbody (not Static and a Rigidbody with motion enabled).</summary>
	public bool IsDynamic => !Static && Rigidbody is { MotionEnabled: true };

	/// <summary>Bounds relative to the object, before its world rotation and scale.</summary>
	protected abstract BBox LocalBounds { get; }

	/// <summary>Axis-aligned world bounds of the rotated, scaled local bounds.</summary>
	public BBox WorldBounds
	{
		get
		{
			var t = WorldTransform;
			var pts = LocalBounds.Corners.Select( t.PointToWorld ).ToList();
			return new BBox( pts.Aggregate( Vector3.Min ), pts.Aggregate( Vector3.Max ) );
		}
	}

	/// <summary>Colliders currently inside this trigger.</summary>
	internal HashSet<Collider> Touching { get; } = new();

	/// <summary>
	/// Distance along dir (a unit vector) at which a sphere of the given radius first touches this
	/// collider, within maxDistance. A start already touching gives 0 with normal -dir.
	/// </summary>
	protected internal virtual bool Sweep( Vector3 start, Vector3 dir, float maxDistance, float radius, out float distance, out Vector3 normal ) =>
		SweepBox( WorldBounds.Grow( radius ), start, dir, maxDistance, out distance, out normal );

	/// <summary>Slab test of a ray along dir against a world box; a start inside gives 0 with normal -dir.</summary>
	protected static bool SweepBox( BBox b, Vector3 start, Vector3 dir, float maxDistance, out float distance, out Vector3 normal )
	{
		distance = 0;
		normal = dir.IsNearlyZero() ? Vector3.Up : -dir;
		if ( b.Contains( start, 0 ) ) return true;

		float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
		int axis = -1;
		for ( int i = 0; i < 3; i++ )
		{
			float s = Axis( start, i ), d = Axis( dir, i ), lo = Axis( b.Mins, i ), hi = Axis( b.Maxs, i );
			if ( MathF.Abs( d ) < 1e-8f )
			{
				if ( s < lo || s > hi ) return false;
				continue;
			}
			float t1 = (lo - s) / d, t2 = (hi - s) / d;
			if ( t1 > t2 ) (t1, t2) = (t2, t1);
			if ( t1 > tmin ) { tmin = t1; axis = i; }
			tmax = MathF.Min( tmax, t2 );
			if ( tmin > tmax ) return false;
		}
		if ( axis < 0 || tmin < 0 || tmin > maxDistance ) return false;
		distance = tmin;
		normal = axis switch { 0 => new Vector3( -MathF.Sign( dir.x ), 0, 0 ), 1 => new Vector3( 0, -MathF.Sign( dir.y ), 0 ), _ => new Vector3( 0, 0, -MathF.Sign( dir.z ) ) };
		return true;
	}

	static float Axis( Vector3 v, int i ) => i == 0 ? v.x : i == 1 ? v.y : v.z;
}

public class BoxCollider : Collider
{
	/// <summary>Full size of the box.</summary>
	[Property] public Vector3 Scale { get; set; } = 50;
	[Property] public Vector3 Center { get; set; }

	protected override BBox LocalBounds => BBox.FromPositionAndSize( Center, Scale );
}

public class SphereCollider : Collider
{
	[Property] public float Radius { get; set; } = 32;
	[Property] public Vector3 Center { get; set; }

	protected override BBox LocalBounds => BBox.FromPositionAndSize( Center, Radius * 2 );

	protected internal override bool Sweep( Vector3 start, Vector3 dir, float maxDistance, float radius, out float distance, out Vector3 normal )
	{
		var c = WorldTransform.PointToWorld( Center );
		var r = Radius * WorldTransform.Scale.x + radius;
		var m = start - c;
		distance = 0;
		normal = dir.IsNearlyZero() ? Vector3.Up : -dir;
		var cc = m.LengthSquared - r * r;
		if ( cc <= 0 ) return true;
		var bb = Vector3.Dot( m, dir );
		var disc = bb * bb - cc;
		if ( bb > 0 || disc < 0 ) return false;
		var t = -bb - MathF.Sqrt( disc );
		if ( t > maxDistance ) return false;
		distance = t;
		normal = (start + dir * t - c).Normal;
		return true;
	}
}

/// <summary>A hit shape on a model; here the object the hit collider is on.</summary>
public class Hitbox
{
	public GameObject GameObject { get; init; }
}
