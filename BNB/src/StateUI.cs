namespace BNB;

/// <summary>
/// Which scoring or status layout to use; None is the default zero.
/// </summary>
public enum StateUI
{
	None,
	TeamScore,
	TeamCount,
	IndividualScore,
	FlagScore,
	CapturePoints,
	WaveSurvival
}
