// Stand-in for the engine's axis-aligned box, ray and line value types.
public struct BBox : IEquatable<BBox>
{
	public Vector3 Mins, Maxs;

	public BBox( Vector3 mins, Vector3 maxs ) { Mins = Vector3.Min( mins, maxs ); Maxs = Vector3.Max( mins, maxs ); }

	public static BBox FromPositionAndSize( Vector3 center, Vector3 size ) => new( center - size * 0.5f, center + size * 0.5f );
	public static BBox FromPositionAndSize( Vector3 center, float size ) => FromPositionAndSize( center, new Vector3( size, size, size ) );

	public readonly Vector3 Center => (Mins + Maxs) * 0.5f;
	public readonly Vector3 Size => Maxs - Mins;

	public readonly IEnumerable<Vector3> Corners
	{
		get
		{
			var (mn, mx) = (Mins, Maxs);
			yield return new( mn.x, mn.y, mn.z );
			yield return new( mx.x, mn.y, mn.z );
			yield return new( mx.x, mx.y, mn.z );
			yield return new( mn.x, mx.y, mn.z );
			yield return new( mn.x, mn.y, mx.z );
			yield return new( mx.x, mn.y, mx.z );
			yield return new( mx.x, mx.y, mx.z );
			yield return new( mn.x, mx.y, mx.z );
		}
	}

	public readonly bool Contains( Vector3 p, float epsilon = 0.0001f ) =>
		p.x >= Mins.x - epsilon && p.x <= Maxs.x + epsilon &&
		p.y >= Mins.y - epsilon && p.y <= Maxs.y + epsilon &&
		p.z >= Mins.z - epsilon && p.z <= Maxs.z + epsilon;
	public readonly bool Overlaps( BBox o ) =>
		Mins.x <= o.Maxs.x && Maxs.x >= o.Mins.x && Mins.y <= o.Maxs.y && Maxs.y >= o.Mins.y && Mins.z <= o.Maxs.z && Maxs.z >= o.Mins.z;
	public readonly BBox Grow( float skin ) => new( Mins - skin, Maxs + skin );
	public readonly Vector3 ClosestPoint( Vector3 p ) => Vector3.Max( Mins, Vector3.Min( Maxs, p ) );

	public readonly bool Equals( BBox o ) => Mins == o.Mins && Maxs == o.Maxs;
	public override readonly bool Equals( object obj ) => obj is BBox o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( Mins, Maxs );
	public override readonly string ToString() => $"mins {Mins} maxs {Maxs}";
}

/// <summary>A start point and a unit direction.</summary>
public struct Ray
{
	public Vector3 Position;
	public Vector3 Forward;

	public Ray( Vector3 position, Vector3 direction ) { Position = position; Forward = direction.Normal; }

	public readonly Vector3 Project( float distance ) => Position + Forward * distance;
	public override readonly string ToString() => $"{Position} -> {Forward}";
}

/// <summary>A segment between two points.</summary>
public struct Line
{
	public Vector3 Start, End;

	public Line( Vector3 start, Vector3 end ) { Start = start; End = end; }

	public readonly Vector3 Delta => End - Start;

	/// <summary>The point on the segment nearest to p.</summary>
	public readonly Vector3 ClosestPoint( Vector3 p )
	{
		var d = Delta;
		var len2 = d.LengthSquared;
		if ( len2 < 1e-12f ) return Start;
		return Start + d * Math.Clamp( Vector3.Dot( p - Start, d ) / len2, 0f, 1f );
	}
}
