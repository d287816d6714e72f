namespace BNB;

/// <summary>
/// Gear a <see cref="Player"/> carries on its own objects. The player deploys one piece at a time and
/// runs EquippedUpdate and Simulate of the deployed one each tick. The registry of loadout entries
/// is read from Assets/equipment/equipment.json (entry lists keyed by LoadoutSlot).
/// </summary>
public abstract class Equipment : Component
{
	/// <summary> Equipment objects carry this tag, so traces from their owners can leave them out. </summary>
	public const string TAG_EQUIP = "equipment";

	[Property] public SkinnedModelRenderer ViewmodelRenderer { get; set; }
	[Sync] public EquipState EquipState { get; set; }

	/// <summary> The player among this object's ancestors (or on it). </summary>
	public Player Owner => Components?.Get<Player>( FindMode.EverythingInSelfAndAncestors );
	public bool OwnerIsBot => Owner is { IsValid: true, IsBot: true };
	public bool IsDeployed => EquipState == EquipState.Deployed;

	public virtual float MoveSpeedScale => 1f;

	/// <summary> Only deployed gear of a living owner attacks. </summary>
	public virtual bool CanAttack() => IsDeployed && Owner is { IsValid: true, IsAlive: true };
	public virtual bool TryAttack() => CanAttack();
	public virtual void EquippedUpdate() { }
	public virtual void Simulate() { }
	public virtual void OnAnimTagEvent( SceneModel.AnimTagEvent animTagEvent ) { }

	/// <summary> Called by the player when it puts this away or deploys something else. </summary>
	public virtual void OnHolster( Player player )
	{
		EquipState = EquipState.Holstered;
	}

	protected override void OnAwake()
	{
		Tags.Add( TAG_EQUIP );
	}

	private static Dictionary<LoadoutSlot, List<EquipEntry>> _registry;

	private static Dictionary<LoadoutSlot, List<EquipEntry>> Registry => _registry ??= LoadRegistry();

	private static Dictionary<LoadoutSlot, List<EquipEntry>> LoadRegistry()
	{
		var slots = FileSystem.Mounted.ReadJson<Dictionary<LoadoutSlot, List<EquipEntry>>>( "equipment/equipment.json" );

		// Each entry learns its slot from the list it is in.
		return (slots ?? new()).ToDictionary( x => x.Key, x => x.Value.Select( entry => entry with { Slot = x.Key } ).ToList() );
	}

	public static bool TryGetEntryFromID( string id, out EquipEntry entry )
	{
		entry = Registry.Values.SelectMany( x => x ).FirstOrDefault( x => x.ID == id );
		return entry.IsValid;
	}

	public static bool TryGetAllInLoadoutSlot( LoadoutSlot slot, out IEnumerable<EquipEntry> entries )
	{
		entries = Registry.TryGetValue( slot, out var list ) ? list : [];
		return list is { Count: > 0 };
	}
}
