/*
 * Kinds of pickup. Every member carries a Description, and only the two health kinds also carry a
 * Title for a readable name.
 */
namespace BNB;

public enum InstagibPickupType
{
	/// <summary>
	/// HealthMini is zero, so an unset pickup type defaults to mini health.
	/// </summary>
	[Title( "Mini Health" )]
	[System.ComponentModel.Description( "Restores less than full health." )]
	HealthMini,
	[Title( "Mega Health" )]
	[System.ComponentModel.Description( "Restores full amount of default health." )]
	HealthMega,
	[System.ComponentModel.Description( "Gives a grenade." )]
	Grenade,
	[System.ComponentModel.Description( "Gives rockets." )]
	Rockets,
	[System.ComponentModel.Description( "Boomstick ammo." )]
	Shells,
	[System.ComponentModel.Description( "Increases movement and attack speed." )]
	Haste,
	[System.ComponentModel.Description( "Increases damage." )]
	Damage,
	[System.ComponentModel.Description( "Highlights players through walls." )]
	Visor
}
