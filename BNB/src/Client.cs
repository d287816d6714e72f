namespace BNB;

/// <summary>
/// A connection's object in the scene: its loadout and the pawn it controls.
/// </summary>
public class Client : Component
{
	/// <summary> The client the local connection owns. </summary>
	public static Client Local => Game.ActiveScene?.GetAllComponents<Client>().FirstOrDefault( x => x.Network.Owner == Connection.Local );

	/// <summary> The chosen equipment entry ID per loadout slot. </summary>
	public IDictionary<LoadoutSlot, string> Loadout { get; } = new Dictionary<LoadoutSlot, string>();

	[Sync] public GameObject Pawn { get; set; }

	/// <summary> Puts a registered entry in its slot of the local client's loadout. </summary>
	public static bool TryAddToLoadout( string id )
	{
		if ( Local is not { IsValid: true } client || !Equipment.TryGetEntryFromID( id, out var entry ) )
			return false;

		client.Loadout[entry.Slot] = entry.ID;
		return true;
	}

	public bool TryGetPawn<T>( out T pawn ) where T : Component
	{
		pawn = Pawn.IsValid() ? Pawn.Components.Get<T>() : null;
		return pawn.IsValid();
	}
}
