/*
 * Water reflection quality levels, ascending from Disabled at zero to High.
 */
namespace BNB;

public enum WaterReflectionQuality
{
	Disabled,
	Low,
	Medium,
	High
}
