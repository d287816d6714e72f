// Stand-in for the engine's 3D vector (Z up, X forward, Y left).
public struct Vector3 : IEquatable<Vector3>
{
	public float x, y, z;

	public Vector3( float x, float y, float z ) { this.x = x; this.y = y; this.z = z; }

	public static readonly Vector3 Zero = new( 0, 0, 0 );
	public static readonly Vector3 Up = new( 0, 0, 1 );
	public static readonly Vector3 Down = new( 0, 0, -1 );
	public static readonly Vector3 Forward = new( 1, 0, 0 );
	public static readonly Vector3 Backward = new( -1, 0, 0 );
	public static readonly Vector3 Left = new( 0, 1, 0 );
	public static readonly Vector3 Right = new( 0, -1, 0 );

	/// <summary>A random point inside the unit sphere.</summary>
	public static Vector3 Random
	{
		get
		{
			var r = System.Random.Shared;
			while ( true )
			{
				var v = new Vector3( r.NextSingle() * 2 - 1, r.NextSingle() * 2 - 1, r.NextSingle() * 2 - 1 );
				if ( v.LengthSquared <= 1 ) return v;
			}
		}
	}

	public readonly float LengthSquared => x * x + y * y + z * z;
	public readonly float Length => MathF.Sqrt( LengthSquared );
	public readonly Vector3 Normal { get { var l = Length; return l < 1e-8f ? Zero : this / l; } }
	public readonly bool IsNearlyZero( float tolerance = 0.0001f ) => MathF.Abs( x ) <= tolerance && MathF.Abs( y ) <= tolerance && MathF.Abs( z ) <= tolerance;

	public readonly float Distance( Vector3 o ) => (o - this).Length;
	public readonly float Dot( Vector3 o ) => Dot( this, o );
	public readonly Vector3 WithZ( float v ) => new( x, y, v );

	public static float Dot( Vector3 a, Vector3 b ) => a.x * b.x + a.y * b.y + a.z * b.z;
	public static Vector3 Cross( Vector3 a, Vector3 b ) => new( a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x );
	/// <summary>Unit direction from one point to another.</summary>
	public static Vector3 Direction( Vector3 from, Vector3 to ) => (to - from).Normal;
	/// <summary>Angle between two vectors in degrees.</summary>
	public static float GetAngle( Vector3 a, Vector3 b )
	{
		var d = Dot( a.Normal, b.Normal );
		return MathF.Acos( Math.Clamp( d, -1f, 1f ) ) * 180f / MathF.PI;
	}
	public static Vector3 Lerp( Vector3 a, Vector3 b, float frac, bool clamp = true )
	{
		if ( clamp ) frac = Math.Clamp( frac, 0f, 1f );
		return a + (b - a) * frac;
	}
	public static Vector3 Min( Vector3 a, Vector3 b ) => new( MathF.Min( a.x, b.x ), MathF.Min( a.y, b.y ), MathF.Min( a.z, b.z ) );
	public static Vector3 Max( Vector3 a, Vector3 b ) => new( MathF.Max( a.x, b.x ), MathF.Max( a.y, b.y ), MathF.Max( a.z, b.z ) );

	public static Vector3 operator +( Vector3 a, Vector3 b ) => new( a.x + b.x, a.y + b.y, a.z + b.z );
	public static Vector3 operator -( Vector3 a, Vector3 b ) => new( a.x - b.x, a.y - b.y, a.z - b.z );
	public static Vector3 operator -( Vector3 a ) => new( -a.x, -a.y, -a.z );
	public static Vector3 operator *( Vector3 a, float f ) => new( a.x * f, a.y * f, a.z * f );
	public static Vector3 operator *( float f, Vector3 a ) => new( a.x * f, a.y * f, a.z * f );
	public static Vector3 operator *( Vector3 a, Vector3 b ) => new( a.x * b.x, a.y * b.y, a.z * b.z );
	public static Vector3 operator /( Vector3 a, float f ) => new( a.x / f, a.y / f, a.z / f );
	public static Vector3 operator /( Vector3 a, Vector3 b ) => new( a.x / b.x, a.y / b.y, a.z / b.z );
	public static bool operator ==( Vector3 a, Vector3 b ) => a.Equals( b );
	public static bool operator !=( Vector3 a, Vector3 b ) => !a.Equals( b );
	public static implicit operator Vector3( float f ) => new( f, f, f );

	public readonly bool Equals( Vector3 o ) => x == o.x && y == o.y && z == o.z;
	public override readonly bool Equals( object obj ) => obj is Vector3 o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( x, y, z );
	public override readonly string ToString() => FormattableString.Invariant( $"{x:0.##},{y:0.##},{z:0.##}" );
}

/// <summary>Integer 3D vector.</summary>
public struct Vector3Int : IEquatable<Vector3Int>
{
	public int x, y, z;

	public Vector3Int( int x, int y, int z ) { this.x = x; this.y = y; this.z = z; }

	public static Vector3Int operator +( Vector3Int a, Vector3Int b ) => new( a.x + b.x, a.y + b.y, a.z + b.z );
	public static Vector3 operator *( Vector3Int a, float f ) => new( a.x * f, a.y * f, a.z * f );
	public static implicit operator Vector3( Vector3Int v ) => new( v.x, v.y, v.z );

	public readonly bool Equals( Vector3Int o ) => x == o.x && y == o.y && z == o.z;
	public override readonly bool Equals( object obj ) => obj is Vector3Int o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( x, y, z );
	public override readonly string ToString() => $"{x},{y},{z}";
}

/// <summary>2D vector (screen space).</summary>
public struct Vector2 : IEquatable<Vector2>
{
	public float x, y;

	public Vector2( float x, float y ) { this.x = x; this.y = y; }

	public static Vector2 operator *( Vector2 a, float f ) => new( a.x * f, a.y * f );
	public static Vector2 operator /( Vector2 a, Vector2 b ) => new( a.x / b.x, a.y / b.y );

	public readonly bool Equals( Vector2 o ) => x == o.x && y == o.y;
	public override readonly bool Equals( object obj ) => obj is Vector2 o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( x, y );
	public override readonly string ToString() => FormattableString.Invariant( $"{x:0.##},{y:0.##}" );
}
