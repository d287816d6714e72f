/*
 * Gamemode bit flags with one bit per mode, combined by bitwise OR into preset groups so one value
 * can name several modes. Test membership with a bitwise AND or HasFlag, not equality, because a
 * value may hold several bits.
 */
namespace BNB;

[Flags]
public enum SupportGamemodeFlags
{
	None = 0,
	[Icon( "flag" )]
	[System.ComponentModel.Description( "Capture the Flag. Teams capture each other's flags. <br></br> Remember to setup the flag spawns." )]
	CTF = 1 << 0,
	[Icon( "person" )]
	[System.ComponentModel.Description( "Free for All. Players fight against eachother." )]
	FFA = 1 << 1,
	[Icon( "groups" )]
	[System.ComponentModel.Description( "Team Deathmatch. Teams fight against each other." )]
	TDM = 1 << 2,
	[Icon( "coronavirus" )]
	[System.ComponentModel.Description( "Infection. Survivors fight against zombies." )]
	ZOM = 1 << 3,
	[Icon( "electric_bolt" )]
	[System.ComponentModel.Description( "Ludicrous Gibs. Mostly dudes railing each other." )]
	GIB = 1 << 4,
	[Icon( "wifi_protected_setup" )]
	[System.ComponentModel.Description( "Search 'n Destroy. Counter-strike, basically." )]
	STRIKE = 1 << 5,
	[Icon( "castle" )]
	[System.ComponentModel.Description( "Fort Wars. Build yours, siege theirs." )]
	FORT = 1 << 6,
	[Icon( "terrain" )]
	[System.ComponentModel.Description( "King of The Hill. Fight for the point." )]
	KOTH = 1 << 7,
	/// <summary>
	/// Bit 8 is unused, so OITC is 512 rather than 256 and the values are not contiguous.
	/// </summary>
	[Icon( "looks_one" )]
	[System.ComponentModel.Description( "One in The Chamber. There's a chamber that holds one." )]
	OITC = 1 << 9,
	[Icon( "cyclone" )]
	[System.ComponentModel.Description( "Gun Game. The game with the guns.." )]
	GG = 1 << 10,
	[Icon( "stairs" )]
	[System.ComponentModel.Description( "Tower of Babel. One flag that two teams try to capture." )]
	BABEL = 1 << 11,
	[Icon( "tsunami" )]
	[System.ComponentModel.Description( "Wave Survival. Defend yourself from waves of enemies." )]
	WAVE = 1 << 12,
	[Icon( "linear_scale" )]
	[System.ComponentModel.Description( "Tug of War. Take enemy points while defending your own." )]
	TUG = 1 << 13,
	[Icon( "security" )]
	[System.ComponentModel.Description( "Assault. Overtake enemy capture points." )]
	ASS = 1 << 14,

	/// <summary>
	/// Playable holds ten modes and leaves out FORT, WAVE, TUG and ASS.
	/// </summary>
	[System.ComponentModel.Description( "Only the gamemodes that are ready enough to play." )]
	Playable = CTF | FFA | TDM | ZOM | GIB | STRIKE | KOTH | OITC | GG | BABEL,
	/// <summary>
	/// Default has the same value as Playable, so the two compare equal and a value-to-name lookup
	/// may show either.
	/// </summary>
	[System.ComponentModel.Description( "The default rotation of gamemodes for non-dedicated lobbies." )]
	Default = Playable,
	/// <summary>
	/// All adds only FORT and WAVE to Playable, so a check against All does not cover TUG or ASS.
	/// </summary>
	[System.ComponentModel.Description( "All gamemodes which may or may not be playable." )]
	All = Playable | FORT | WAVE,
	/// <summary>
	/// Classic and Quickplay share one value: CTF | FFA | TDM | KOTH = 1 + 2 + 4 + 128 = 135.
	/// </summary>
	[System.ComponentModel.Description( "Classic gamemodes we want to show people" )]
	Classic = CTF | FFA | TDM | KOTH,
	[System.ComponentModel.Description( "New gen gamemodes we want to show people" )]
	Temporary = ZOM | GIB | OITC | GG,
	[System.ComponentModel.Description( "Only the best and quickest bot-supported ones" )]
	Quickplay = CTF | FFA | TDM | KOTH
}
