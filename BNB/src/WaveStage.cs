/*
 * Three wave stages; Buying is zero, so it is the default.
 */
namespace BNB;

public enum WaveStage
{
	Buying,
	Preparing,
	Active
}
