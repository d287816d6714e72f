namespace Fortwars;

/// <summary>
/// The teams a player can be on. None is the default, used by team-less modes.
/// </summary>
public enum Team
{
	None,
	Red,
	Blue,
	Yellow,
	Green
}
