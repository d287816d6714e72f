// Stand-in for the engine's input, mouse, screen and user preferences.
namespace Sandbox;

public enum InputGlyphSize { Small }

/// <summary>
/// Only the local connection has input. The host presses, holds and releases actions by name; one-frame
/// states (Pressed, a tap's Down, EscapePressed, AnalogLook) clear at the end of each frame.
/// </summary>
public static class Input
{
	static readonly HashSet<string> held = new( StringComparer.OrdinalIgnoreCase );
	static readonly HashSet<string> tapped = new( StringComparer.OrdinalIgnoreCase );
	static readonly HashSet<string> pressed = new( StringComparer.OrdinalIgnoreCase );
	static readonly Dictionary<string, Texture> glyphs = new( StringComparer.OrdinalIgnoreCase );

	public static bool EscapePressed { get; set; }
	public static Vector3 AnalogMove { get; set; }
	public static Angles AnalogLook { get; set; }

	public static bool Pressed( string action ) => pressed.Contains( action );
	public static bool Down( string action ) => held.Contains( action ) || tapped.Contains( action );

	public static Texture GetGlyph( string action, InputGlyphSize size = InputGlyphSize.Small, bool outline = false )
	{
		if ( !glyphs.TryGetValue( action, out var glyph ) )
			glyphs[action] = glyph = Resource.Placeholder<Texture>( $"glyphs/{action.ToLowerInvariant()}.png" );
		return glyph;
	}

	/// <summary>Host facing: Pressed and Down for one frame.</summary>
	public static void Press( string action )
	{
		if ( !Down( action ) ) pressed.Add( action );
		tapped.Add( action );
	}

	/// <summary>Host facing: Pressed for one frame, Down until released.</summary>
	public static void Hold( string action )
	{
		if ( !Down( action ) ) pressed.Add( action );
		held.Add( action );
	}

	/// <summary>Host facing: no longer Down.</summary>
	public static void Release( string action )
	{
		held.Remove( action );
	}

	internal static void EndFrame()
	{
		tapped.Clear();
		pressed.Clear();
		EscapePressed = false;
		AnalogLook = default;
	}

	internal static void Reset()
	{
		EndFrame();
		held.Clear();
		AnalogMove = default;
		Mouse.Position = default;
	}
}

public static class Mouse
{
	public static Vector2 Position { get; set; }
	public static string CursorType { get; set; }
}

public static class Screen
{
	public static Vector2 Size => new( 1920, 1080 );

	/// <summary>The vertical field of view for a horizontal one at this screen's aspect.</summary>
	public static float CreateVerticalFieldOfView( float fieldOfView )
	{
		var half = fieldOfView * MathF.PI / 360f;
		return MathF.Atan( MathF.Tan( half ) * Size.y / Size.x ) * 360f / MathF.PI;
	}
}

public static class Preferences
{
	public static float FieldOfView { get; set; } = 90;
}
