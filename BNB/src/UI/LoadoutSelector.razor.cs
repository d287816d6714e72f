/*
 * Lets the player pick one weapon for a single loadout slot, cycling only through entries the
 * current game state allows. The Weapon property restores the client's saved choice when
 * parameters arrive, falls back to a random allowed weapon, and registers every assignment through
 * Client.TryAddToLoadout. Reading Weapon can itself pick and register a new weapon.
 */
using GameFish;
using GameFish.Extensions;
using Sandbox.UI;
using Sandbox.Resources;

namespace BNB.UI;

public partial class LoadoutSelector : Panel
{
    public LoadoutSlot Slot { get; set; }

    private EquipEntry _weapon;

    private EquipEntry Weapon
    {
        get
        {
            // With no valid state or local client, the getter returns default and changes nothing.
            if ( State.Current is not { IsValid: true } state )
                return default;

            if ( Client.Local is not { IsValid: true } client )
                return default;

            if ( _weapon.IsValid && state.AllowLoadoutEquip( _weapon.ID ) )
                return _weapon;

            if ( client.Loadout is not null && _weapon.IsValid && state.AllowLoadoutEquip( _weapon.ID ) )
                return _weapon;

            // The assignment goes through the setter, so the random pick is registered too. If
            // registration fails, the getter still returns the pick while _weapon is cleared.
            return Weapon = GetRandomWeapon();
        }
        set
        {
            // The value is kept only if Client.TryAddToLoadout accepts it. A rejected weapon
            // leaves the slot empty, not at its old value.
            if ( Client.TryAddToLoadout( value.ID ) )
            {
                _weapon = value;
                return;
            }

            _weapon = default;
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        if ( Client.Local is { IsValid: true } client )
        {
            // Restores the weapon already saved for this slot before checking whether it is still
            // allowed.
            if ( client.Loadout?.TryGetValue( Slot, out var id ) is true && Equipment.TryGetEntryFromID( id, out var entry ) )
            {
                Weapon = entry;
            }
        }

        if ( State.Current is not { } state )
            return;

        if ( !Weapon.IsValid || state.AllowLoadoutEquip( Weapon.ID ) is false )
        {
            Weapon = GetRandomWeapon();
        }
    }

    private IEnumerable<EquipEntry> GetAllowedWeapons()
    {
        if ( State.Current is not { IsValid: true } state )
            return [];

        if ( !Equipment.TryGetAllInLoadoutSlot( Slot, out var weapons ) )
            return [];

        return weapons.Where( entry =>
        {
            return state.AllowLoadoutEquip( entry.ID );
        } );
    }

    private EquipEntry GetRandomWeapon()
    {

        return GetAllowedWeapons().PickRandom();
    }

    private void Move( int amount )
    {
        var weapons = GetAllowedWeapons();
        // This reads Weapon, which may first pick and register a random weapon.
        var index = weapons.IndexOf( Weapon );

        index += amount;
        // Wraps the index around both ends. With three weapons, moving +1 from index 2 gives 0,
        // and moving -1 from index 0 gives 2.
        if ( index >= weapons.Count() )
        {
            index = 0;
        }
        else if ( index < 0 )
        {
            index = weapons.Count() - 1;
        }

        Weapon = weapons.ElementAtOrDefault( index );

        if ( !Weapon.IsValid )
        {
            // Falls back to the first allowed weapon if the wrapped index finds no valid entry.
            Weapon = weapons.FirstOrDefault();
        }
    }

    protected override int BuildHash()
    {
        // Weapon goes through its getter here, so building the hash can also assign a weapon.
        return HashCode.Combine( Slot, Weapon, State.Current );
    }
}
