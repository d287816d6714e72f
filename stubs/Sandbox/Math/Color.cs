// Stand-in for the engine's RGBA colour (components 0..1).
using System.Globalization;

public struct Color : IEquatable<Color>
{
	public float r, g, b, a;

	public Color( float r, float g, float b, float a = 1 ) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static readonly Color White = new( 1, 1, 1 );
	public static readonly Color Black = new( 0, 0, 0 );
	public static readonly Color Red = new( 1, 0, 0 );
	public static readonly Color Green = new( 0, 1, 0 );
	public static readonly Color Blue = new( 0, 0, 1 );
	public static readonly Color Yellow = new( 1, 1, 0 );
	public static readonly Color Transparent = new( 0, 0, 0, 0 );

	/// <summary>From 0xRRGGBB.</summary>
	public static Color FromRgb( uint rgb ) => new( ((rgb >> 16) & 0xff) / 255f, ((rgb >> 8) & 0xff) / 255f, (rgb & 0xff) / 255f );
	/// <summary>From 0xRRGGBBAA.</summary>
	public static Color FromRgba( uint rgba ) => new( ((rgba >> 24) & 0xff) / 255f, ((rgba >> 16) & 0xff) / 255f, ((rgba >> 8) & 0xff) / 255f, (rgba & 0xff) / 255f );

	/// <summary>Parses "#RGB", "#RRGGBB" or "#RRGGBBAA"; null when it is none of these.</summary>
	public static Color? Parse( string value )
	{
		var s = value?.Trim().TrimStart( '#' );
		if ( s is { Length: 3 } ) s = $"{s[0]}{s[0]}{s[1]}{s[1]}{s[2]}{s[2]}";
		if ( s is not { Length: 6 or 8 } || !uint.TryParse( s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v ) ) return null;
		return s.Length == 6 ? FromRgb( v ) : FromRgba( v );
	}

	static int Byte( float f ) => (int)MathF.Round( Math.Clamp( f, 0f, 1f ) * 255 );
	/// <summary>"#RRGGBB", with "AA" added when not opaque.</summary>
	public readonly string Hex => a >= 1 ? $"#{Byte( r ):X2}{Byte( g ):X2}{Byte( b ):X2}" : $"#{Byte( r ):X2}{Byte( g ):X2}{Byte( b ):X2}{Byte( a ):X2}";

	public readonly Color WithAlpha( float alpha ) => new( r, g, b, alpha );
	public static Color Lerp( Color x, Color y, float frac, bool clamp = true )
	{
		if ( clamp ) frac = Math.Clamp( frac, 0f, 1f );
		return new( x.r + (y.r - x.r) * frac, x.g + (y.g - x.g) * frac, x.b + (y.b - x.b) * frac, x.a + (y.a - x.a) * frac );
	}

	public static implicit operator Color( string hex ) => Parse( hex ) ?? White;

	public readonly bool Equals( Color o ) => r == o.r && g == o.g && b == o.b && a == o.a;
	public override readonly bool Equals( object obj ) => obj is Color o && Equals( o );
	public override readonly int GetHashCode() => HashCode.Combine( r, g, b, a );
	public override readonly string ToString() => Hex;
}
