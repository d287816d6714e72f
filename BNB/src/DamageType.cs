/*
 * Causes of damage, some labeled by a Description attribute. Default is value zero, so an unset
 * DamageType field reads as Default, the unassigned case.
 */
namespace BNB;

public enum DamageType
{
	[System.ComponentModel.Description( "Unassigned/misc." )]
	Default,
	[System.ComponentModel.Description( "Fell into nothing." )]
	Abyss,
	[System.ComponentModel.Description( "Fell from a height." )]
	Falling,
	[System.ComponentModel.Description( "Hit by physics." )]
	Impact,
	Melee,
	Bullet,
	Explosive,
	[System.ComponentModel.Description( "Your fat ass." )]
	Goomba,
	[System.ComponentModel.Description( "The Lightning Gun." )]
	Electric,
	[System.ComponentModel.Description( "Teleport kill." )]
	Telefrag,
	[System.ComponentModel.Description( "Inflicted by suicide commands/options." )]
	Cyanide
}
