/*
 * Action names kept as string constants, so callers share one spelling instead of repeating
 * literal names.
 */
namespace BNB;

public static class InputAction
{
	// Primary buttons
	public const string LEFT_MOUSE = "Primary";
	/// <summary>
	/// Constant names differ from their values here: RIGHT_MOUSE holds the action name Secondary,
	/// and MIDDLE_MOUSE holds Tertiary.
	/// </summary>
	public const string RIGHT_MOUSE = "Secondary";
	public const string MIDDLE_MOUSE = "Tertiary";

	public const string ZOOM = "Zoom";

	public const string INTERACT = "Interact";
	public const string RELOAD = "Reload";
	public const string GRENADE = "Grenade";

	// Physical movement
	public const string FORWARD = "Forward";
	public const string BACKWARD = "Backward";
	public const string LEFT = "Left";
	public const string RIGHT = "Right";

	// Special movement
	public const string CROUCH = "Crouch";
	public const string SPRINT = "Sprint";
	public const string JUMP = "Jump";

	public const string SCOREBOARD = "Scoreboard";
	public const string TEAMSELECT = "TeamSelect";

	public const string CHAT = "Chat";
	public const string VOICE = "Voice";
}
