// Stand-in for the engine's game clock and the TimeSince/TimeUntil helpers.
namespace Sandbox;

/// <summary>Game time; advances only when the host ticks.</summary>
public static class Time
{
	internal static double now;
	public static float Now => (float)now;
	public static float Delta { get; internal set; }
}

/// <summary>Real time; in this stand-in it advances with the host ticks too (never scaled or paused).</summary>
public static class RealTime
{
	internal static double now;
	public static float Now => (float)now;
	public static float Delta { get; internal set; }
}

public struct TimeSince
{
	float start;
	public float Relative => Time.Now - start;
	public static implicit operator TimeSince( float seconds ) => new() { start = Time.Now - seconds };
	public static implicit operator float( TimeSince ts ) => ts.Relative;
	public override string ToString() => Relative.ToString();
}

public struct TimeUntil
{
	float start, target;
	public float Relative => target - Time.Now;
	public float Passed => Time.Now - start;
	public static implicit operator TimeUntil( float seconds ) => new() { start = Time.Now, target = Time.Now + seconds };
	public static implicit operator bool( TimeUntil tu ) => tu.Relative <= 0.0001f;
	public override string ToString() => Relative.ToString();
}

public struct RealTimeSince
{
	float start;
	public float Relative => RealTime.Now - start;
	public static implicit operator RealTimeSince( float seconds ) => new() { start = RealTime.Now - seconds };
	public static implicit operator float( RealTimeSince ts ) => ts.Relative;
	public override string ToString() => Relative.ToString();
}

public struct RealTimeUntil
{
	float target;
	public float Relative => target - RealTime.Now;
	public static implicit operator RealTimeUntil( float seconds ) => new() { target = RealTime.Now + seconds };
	public static implicit operator bool( RealTimeUntil tu ) => tu.Relative <= 0.0001f;
	public override string ToString() => Relative.ToString();
}
