/*
 * Distinguishes temporary prep-phase borders from permanent ones; see each member's description.
 */
namespace BNB;

public enum BorderType
{
	[System.ComponentModel.Description( "Spawns during prep and disappears when the round starts." )]
	Preparing,
	[System.ComponentModel.Description( "Always there. Will be considered the \"main\" border by AI." )]
	Static
}
