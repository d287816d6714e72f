namespace BNB;

/// <summary>
/// Capture-point styles: none, a single hill, tug of war, or attack/defense.
/// </summary>
public enum CapturePointMode
{
	None,
	Hill,
	TugOfWar,
	AttackDefense
}
