namespace BNB;

/// <summary>
/// Members after Primary count up from 1. Inserting a member shifts every later value, so new slots
/// belong at the end if slots are stored or sent as numbers.
/// </summary>
public enum EquipSlot
{
	/// <summary> No category. Can't be picked up or dropped normally. </summary>
	[System.ComponentModel.Description( "No category. Can't be picked up or dropped normally." )]
	None = 0,

	/// <summary> Rifles mainly. </summary>
	[System.ComponentModel.Description( "Rifles mainly." )]
	Primary = 1,
	/// <summary> Shotgun and pistol(s). </summary>
	[System.ComponentModel.Description( "Shotgun and pistol(s)." )]
	Secondary,
	/// <summary> The shovel. </summary>
	[System.ComponentModel.Description( "The shovel." )]
	Melee,

	/// <summary> The slot where building blocks typically go. </summary>
	[System.ComponentModel.Description( "The slot where building blocks typically go." )]
	Blocks,
	
	/// <summary> Grenades, mines, etc. </summary>
	[System.ComponentModel.Description( "Grenades, mines, etc." )]
	Utility,
	
	/// <summary> Power weapons. </summary>
	[System.ComponentModel.Description( "Power weapons." )]
	Special,
	
	/// <summary> Something. </summary>
	[System.ComponentModel.Description( "Something." )]
	Misc1,
	/// <summary> Something else. </summary>
	[System.ComponentModel.Description( "Something else." )]
	Misc2,
	/// <summary> Something else entirely. </summary>
	[System.ComponentModel.Description( "Something else entirely." )]
	Misc3
}

/// <summary>
/// Initializing is also the zero value, so a field that was never set reads as Initializing.
/// </summary>
[System.ComponentModel.DefaultValue( EquipState.Initializing )]
public enum EquipState
{
	[Icon("⚠")]
	Initializing,
	/// <summary> Disarmed and on the ground. </summary>
	[Icon("👶")]
	Dropped,
	/// <summary> Equipped and persists when the owner isn't aiming. </summary>
	[Icon("🤠")]
	Holstered,
	/// <summary> Equipped and inhabits the owner's hands and sight. </summary>
	[Icon("🔫")]
	Deployed
}

/// <summary>
/// Stored as a byte. Secondary and Utility get 2 and 3 from implicit numbering.
/// </summary>
public enum LoadoutSlot : byte
{
	None = 0,
	Primary = 1,
	Secondary,
	Utility,
}

/// <summary>
/// Values are explicit and no member uses 1, so a value does not match the member's position in the
/// list.
/// </summary>
public enum HoldType : byte
{
	None = 0,
	Melee1H = 2,
	Melee2H = 3,
	Weapon2H = 4,
	Weapon1H = 5,
	Grenade = 6,
	Block = 7,
	Minigun = 8,
	Drill = 9,
	Zombie = 10
}
