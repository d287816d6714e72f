// Stand-in for the engine's sound playback: a played sound is one line on the host output.
namespace Sandbox;

public static class Sound
{
	/// <summary>Writes "[sound] path at position" and returns a handle that stays valid until stopped.</summary>
	public static SoundHandle Play( string path, Vector3 position )
	{
		if ( string.IsNullOrEmpty( path ) ) return null;
		EngineHost.Output.WriteLine( $"[sound] {path} at {position}" );
		return new SoundHandle { Name = path, Position = position };
	}

	public static SoundHandle Play( SoundEvent sound, Vector3 position ) => sound is null ? null : Play( sound.ResourcePath, position );

	/// <summary>A sound without a position plays at the listener (the scene camera).</summary>
	public static SoundHandle Play( SoundEvent sound )
	{
		var handle = Play( sound, Game.ActiveScene?.Camera?.WorldPosition ?? Vector3.Zero );
		if ( handle is not null ) handle.ListenLocal = true;
		return handle;
	}
}

public class SoundHandle : IValid, IDisposable
{
	public string Name { get; init; }
	public float Volume { get; set; } = 1;
	public float Pitch { get; set; } = 1;
	public Vector3 Position { get; set; }
	/// <summary>Position is relative to the listener.</summary>
	public bool ListenLocal { get; set; }
	public Audio.Mixer TargetMixer { get; set; }
	public bool IsStopped { get; private set; }

	public bool IsValid => !IsStopped;

	public void Stop( float fadeTime = 0 ) => IsStopped = true;
	public void Dispose() => Stop();
}

public class SoundPointComponent : Component
{
	[Property] public SoundEvent SoundEvent { get; set; }

	public SoundHandle Handle { get; private set; }

	public void StartSound()
	{
		Handle?.Stop();
		Handle = Sound.Play( SoundEvent, WorldPosition );
	}

	public void StopSound() => Handle?.Stop();

	protected override void OnDestroy() => StopSound();
}

/// <summary>Debug drawing; draws nothing here.</summary>
public static class Gizmo
{
	public static class Draw
	{
		public static Color Color { get; set; } = Color.White;
		public static float LineThickness { get; set; } = 1;

		public static void Line( Vector3 from, Vector3 to ) { }
		public static void LineSphere( Vector3 center, float radius, int rings = 8 ) { }
		public static void LineBBox( BBox box ) { }
		public static void SolidBox( BBox box ) { }
	}
}
