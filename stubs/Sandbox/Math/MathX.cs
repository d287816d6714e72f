// Stand-in for the engine's scalar math helpers and the float/Random extension methods.
namespace Sandbox;

public static class MathX
{
	public static float Lerp( float from, float to, float frac, bool clamp = true )
	{
		if ( clamp ) frac = Math.Clamp( frac, 0f, 1f );
		return from + (to - from) * frac;
	}
	public static float LerpTo( float from, float to, float frac, bool clamp = true ) => Lerp( from, to, frac, clamp );
	public static float Clamp( float v, float min, float max ) => v < min ? min : v > max ? max : v;
	/// <summary>Maps value from [oldLow, oldHigh] to [newLow, newHigh].</summary>
	public static float Remap( float value, float oldLow, float oldHigh, float newLow = 0, float newHigh = 1, bool clamp = true )
	{
		if ( oldHigh == oldLow ) return newLow;
		return Lerp( newLow, newHigh, (value - oldLow) / (oldHigh - oldLow), clamp );
	}
	public static float DegreeToRadian( float deg ) => deg * MathF.PI / 180f;
}

public static class SandboxMathExtensions
{
	public static float LerpTo( this float from, float to, float frac, bool clamp = true ) => MathX.Lerp( from, to, frac, clamp );
	public static float Clamp( this float v, float min, float max ) => MathX.Clamp( v, min, max );

	/// <summary>Uniform in [0, 1).</summary>
	public static float Float( this Random random ) => random.NextSingle();
	/// <summary>Uniform in [min, max).</summary>
	public static float Float( this Random random, float min, float max ) => min + (max - min) * random.NextSingle();
	/// <summary>Uniform in [min, max], both ends included.</summary>
	public static int Int( this Random random, int min, int max ) => random.Next( min, max + 1 );
	/// <summary>A random element, or defVal when the list is empty.</summary>
	public static T FromList<T>( this Random random, IList<T> list, T defVal = default ) => list is { Count: > 0 } ? list[random.Next( list.Count )] : defVal;
}

/// <summary>A value over time, linear between keyframes sorted by time.</summary>
public struct Curve
{
	public record struct Frame( float Time, float Value );

	public List<Frame> Frames { get; set; }

	public Curve( params Frame[] frames ) { Frames = frames.OrderBy( f => f.Time ).ToList(); }

	public static Curve Constant( float value ) => new( new Frame( 0, value ) );

	public readonly float Evaluate( float time )
	{
		if ( Frames is not { Count: > 0 } ) return 0;
		if ( time <= Frames[0].Time ) return Frames[0].Value;
		for ( int i = 1; i < Frames.Count; i++ )
		{
			var (a, b) = (Frames[i - 1], Frames[i]);
			if ( time <= b.Time ) return MathX.Lerp( a.Value, b.Value, b.Time > a.Time ? (time - a.Time) / (b.Time - a.Time) : 1 );
		}
		return Frames[^1].Value;
	}
}
