namespace Fortwars;

/// <summary>
/// A held item, cloned under the player's eye from a WeaponData prefab. The physgun is a plain
/// Item; weapons, the gravgun and the prop tool derive from it.
/// </summary>
public class Item : Component
{
	[Property] public bool UsesAmmo { get; set; }
	[Property, Sync] public int Ammo { get; set; }
	[Property] public int MaxAmmo { get; set; }

	/// <summary>
	/// The player holding this item: the PlayerController among its ancestors.
	/// </summary>
	public PlayerController Owner => Components.Get<PlayerController>( FindMode.EverythingInSelfAndAncestors );
}
