namespace BNB;

/// <summary>
/// Unaligned is the zero value, so an entity with no team assigned reads as Unaligned.
/// </summary>
public enum Team
{
	/// <summary> Not associated with any team. </summary>
	[Team( "Mercenary", false, true )]
	Unaligned = 0,
	/// <summary> Blue team. </summary>
	[Team( "Blue", true, true )]
	Blue,
	/// <summary> Red team. </summary>
	[Team( "Red", true, true )]
	Red,
	/// <summary> Green team. </summary>
	[Team( "Green", true, true )]
	Green,
	/// <summary> Yellow team. </summary>
	[Team( "Yellow", true, true )]
	Yellow,
	/// <summary> Purple team. </summary>
	[Team( "Purple", true, true )]
	Purple,
	/// <summary>
	/// Teams from here on have fixed values well past Purple (5). Colours added after Purple leave
	/// these numbers unchanged.
	/// </summary>
	[Team( "Survivors", false, true )]
	Living = 40,
	[Team( "Undead", false, false )]
	Undead = 66,
	[Team( "Juggernaut", false, false )]
	Juggernaut = 69,
	[Team( "Predator", false, false )]
	Predator = 420,
	[Team( "The Homeland", true, true )]
	Homeland = 500,
	[Team( "The Invaders", false, false )]
	Invaders = 501,
}
