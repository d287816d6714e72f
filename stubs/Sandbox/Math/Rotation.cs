// Stand-in for the engine's rotation types (Rotation quaternion, Angles in degrees).

/// <summary>Pitch/yaw/roll in degrees. Yaw 0 faces +X, yaw 90 faces +Y, positive pitch looks down.</summary>
public struct Angles : IEquatable<Angles>
{
	public float pitch, yaw, roll;

	public Angles( float pitch, float yaw, float roll ) { this.pitch = pitch; this.yaw = yaw; this.roll = roll; }

	public static readonly Angles Zero = new( 0, 0, 0 );

	public readonly Vector3 Forward => ToRotation().Forward;
	public readonly Rotation ToRotation() => Rotation.From( this );
	public readonly bool IsNearlyZero( double tolerance = 0.0001 ) => Math.Abs( pitch ) <= tolerance && Math.Abs( yaw ) <= tolerance && Math.Abs( roll ) <= tolerance;
	public readonly Angles WithPitch( float v ) => new( v, yaw, roll );

	public static Angles operator +( Angles a, Angles b ) => new( a.pitch + b.pitch, a.yaw + b.yaw, a.roll + b.roll );
	public static implicit operator Rotation( Angles a ) => a.ToRotation();
	public static implicit operator Angles( Rotation r ) => r.Angles();

	public readonly bool Equals( Angles o ) => pitch == o.pitch && yaw == o.yaw && roll == o.roll;
	public override readonly bool Equals( object obj ) => obj is Angles o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( pitch, yaw, roll );
	public override readonly string ToString() => FormattableString.Invariant( $"{pitch:0.##},{yaw:0.##},{roll:0.##}" );
}

/// <summary>Unit quaternion. default(Rotation) is the identity (w is stored offset by one).</summary>
public struct Rotation : IEquatable<Rotation>
{
	public float x, y, z;
	float wMinusOne;
	public float w { readonly get => wMinusOne + 1; set => wMinusOne = value - 1; }

	public Rotation( float x, float y, float z, float w ) { this.x = x; this.y = y; this.z = z; wMinusOne = w - 1; }

	const float DegToRad = MathF.PI / 180f;
	const float RadToDeg = 180f / MathF.PI;

	public static readonly Rotation Identity = new( 0, 0, 0, 1 );

	public static Rotation From( Angles a ) => From( a.pitch, a.yaw, a.roll );
	/// <summary>Yaw about Z, then pitch about Y, then roll about X.</summary>
	public static Rotation From( float pitch, float yaw, float roll )
	{
		float hp = pitch * DegToRad / 2, hy = yaw * DegToRad / 2, hr = roll * DegToRad / 2;
		float sp = MathF.Sin( hp ), cp = MathF.Cos( hp ), sy = MathF.Sin( hy ), cy = MathF.Cos( hy ), sr = MathF.Sin( hr ), cr = MathF.Cos( hr );
		return new Rotation(
			cy * cp * sr - sy * sp * cr,
			cy * sp * cr + sy * cp * sr,
			sy * cp * cr - cy * sp * sr,
			cy * cp * cr + sy * sp * sr );
	}
	public static Rotation FromPitch( float deg ) => From( deg, 0, 0 );
	public static Rotation FromAxis( Vector3 axis, float degrees )
	{
		var n = axis.Normal;
		var h = degrees * DegToRad / 2;
		var s = MathF.Sin( h );
		return new Rotation( n.x * s, n.y * s, n.z * s, MathF.Cos( h ) );
	}

	public static Rotation LookAt( Vector3 forward ) => LookAt( forward, Vector3.Up );
	/// <summary>A rotation whose Forward is the given direction and whose Up leans toward up.</summary>
	public static Rotation LookAt( Vector3 forward, Vector3 up )
	{
		var f = forward.Normal;
		if ( f.LengthSquared < 1e-8f ) return Identity;
		var l = Vector3.Cross( up, f ).Normal;
		if ( l.LengthSquared < 1e-8f ) l = Vector3.Cross( MathF.Abs( f.x ) < 0.9f ? Vector3.Forward : Vector3.Left, f ).Normal;
		var u = Vector3.Cross( f, l );
		// Matrix columns are f, l, u.
		float m00 = f.x, m10 = f.y, m20 = f.z, m01 = l.x, m11 = l.y, m21 = l.z, m02 = u.x, m12 = u.y, m22 = u.z;
		float tr = m00 + m11 + m22;
		Rotation q;
		if ( tr > 0 )
		{
			var s = MathF.Sqrt( tr + 1 ) * 2;
			q = new Rotation( (m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4 );
		}
		else if ( m00 > m11 && m00 > m22 )
		{
			var s = MathF.Sqrt( 1 + m00 - m11 - m22 ) * 2;
			q = new Rotation( s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s );
		}
		else if ( m11 > m22 )
		{
			var s = MathF.Sqrt( 1 + m11 - m00 - m22 ) * 2;
			q = new Rotation( (m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s );
		}
		else
		{
			var s = MathF.Sqrt( 1 + m22 - m00 - m11 ) * 2;
			q = new Rotation( (m02 + m20) / s, (m12 + m21) / s, s / 4, (m10 - m01) / s );
		}
		return q.Normal;
	}

	public readonly Rotation Normal
	{
		get
		{
			var len = MathF.Sqrt( x * x + y * y + z * z + w * w );
			return len < 1e-8f ? Identity : new Rotation( x / len, y / len, z / len, w / len );
		}
	}
	public readonly Rotation Inverse => new( -x, -y, -z, w );

	public readonly Vector3 Forward => this * Vector3.Forward;
	public readonly Vector3 Left => this * Vector3.Left;
	public readonly Vector3 Right => this * Vector3.Right;
	public readonly Vector3 Up => this * Vector3.Up;

	public readonly Angles Angles()
	{
		float W = w;
		var sp = Math.Clamp( 2 * (W * y - x * z), -1f, 1f );
		return new Angles(
			MathF.Asin( sp ) * RadToDeg,
			MathF.Atan2( 2 * (x * y + W * z), 1 - 2 * (y * y + z * z) ) * RadToDeg,
			MathF.Atan2( 2 * (y * z + W * x), 1 - 2 * (x * x + y * y) ) * RadToDeg );
	}
	public readonly float Pitch() => Angles().pitch;
	public readonly float Yaw() => Angles().yaw;

	/// <summary>Normalized linear interpolation along the shorter arc.</summary>
	public static Rotation Lerp( Rotation a, Rotation b, float frac, bool clamp = true )
	{
		if ( clamp ) frac = Math.Clamp( frac, 0f, 1f );
		var sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1f : 1f;
		return new Rotation(
			a.x + (b.x * sign - a.x) * frac,
			a.y + (b.y * sign - a.y) * frac,
			a.z + (b.z * sign - a.z) * frac,
			a.w + (b.w * sign - a.w) * frac ).Normal;
	}

	public static Rotation Slerp( Rotation a, Rotation b, float frac, bool clamp = true )
	{
		if ( clamp ) frac = Math.Clamp( frac, 0f, 1f );
		var d = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		if ( d < 0 ) { b = new Rotation( -b.x, -b.y, -b.z, -b.w ); d = -d; }
		if ( d > 0.9995f ) return Lerp( a, b, frac, false );
		var th = MathF.Acos( d );
		var sa = MathF.Sin( (1 - frac) * th ) / MathF.Sin( th );
		var sb = MathF.Sin( frac * th ) / MathF.Sin( th );
		return new Rotation( a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb ).Normal;
	}

	public static Rotation operator *( Rotation a, Rotation b )
	{
		float aw = a.w, bw = b.w;
		return new Rotation(
			aw * b.x + a.x * bw + a.y * b.z - a.z * b.y,
			aw * b.y - a.x * b.z + a.y * bw + a.z * b.x,
			aw * b.z + a.x * b.y - a.y * b.x + a.z * bw,
			aw * bw - a.x * b.x - a.y * b.y - a.z * b.z );
	}

	public static Vector3 operator *( Rotation r, Vector3 v )
	{
		var q = new Vector3( r.x, r.y, r.z );
		var t = 2 * Vector3.Cross( q, v );
		return v + r.w * t + Vector3.Cross( q, t );
	}

	public static bool operator ==( Rotation a, Rotation b ) => a.Equals( b );
	public static bool operator !=( Rotation a, Rotation b ) => !a.Equals( b );

	public readonly bool Equals( Rotation o ) => x == o.x && y == o.y && z == o.z && w == o.w;
	public override readonly bool Equals( object obj ) => obj is Rotation o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( x, y, z, w );
	public override readonly string ToString() => Angles().ToString();
}
