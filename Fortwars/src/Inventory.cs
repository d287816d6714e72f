using Sandbox;
using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// The player's items, cloned under its Eye, and its class. Items and ItemsData are indexed in
/// step; only the current item is enabled.
/// </summary>
public sealed class Inventory : Component
{
	public List<GameObject> Items { get; } = new();
	public List<WeaponData> ItemsData { get; } = new();
	[Sync] public int Index { get; private set; }
	public GameObject CurrentItem { get; private set; }
	/// <summary>
	/// False while the player is respawning: items cannot be switched.
	/// </summary>
	public bool CanSwitch { get; set; } = true;
	public PlayerClass SelectedClass { get; private set; }

	PlayerController Player => Components.Get<PlayerController>();

	protected override void OnUpdate()
	{
		if ( IsProxy ) return;

		for ( int i = 0; i < 9; i++ )
		{
			if ( Input.Pressed( $"Slot{i + 1}" ) ) ChangeItem( i, Items );
		}
	}

	/// <summary>
	/// Clones the weapon into the player's hands. Null, or a weapon already held, is ignored. The
	/// first item is equipped.
	/// </summary>
	public void AddItem( WeaponData data )
	{
		if ( data == null || !data.WeaponPrefab.IsValid() || ItemsData.Contains( data ) ) return;

		var hands = Player?.Eye ?? GameObject;
		var item = data.WeaponPrefab.Clone( hands.WorldTransform, hands, false, data.Name );
		Items.Add( item );
		ItemsData.Add( data );

		if ( !CurrentItem.IsValid() ) ChangeItem( Items.Count - 1, Items );
	}

	public void ClearAll()
	{
		foreach ( var item in Items ) item?.Destroy();
		Items.Clear();
		ItemsData.Clear();
		CurrentItem = null;
		Index = 0;
	}

	/// <summary>
	/// Makes items[index] the current item: it alone is enabled, and it gets OnItemEquipped.
	/// </summary>
	public void ChangeItem( int index, IEnumerable<GameObject> items )
	{
		var list = items?.ToList();
		if ( !CanSwitch || list == null || index < 0 || index >= list.Count ) return;

		Index = index;
		CurrentItem = list[index];
		for ( int i = 0; i < list.Count; i++ )
		{
			if ( list[i].IsValid() ) list[i].Enabled = i == index;
		}

		if ( CurrentItem.IsValid() ) GameEvent.Dispatch( CurrentItem, new OnItemEquipped() );
	}

	/// <summary>
	/// Max health and speeds from before the first class pick; clearing the class puts them back.
	/// </summary>
	(int Health, float Walk, float Run, float Jump)? classless;

	/// <summary>
	/// Undoes AddClass: no class, no ability, and the health and speeds from before any class.
	/// </summary>
	public void ClearSelectedClass()
	{
		SelectedClass = null;

		var player = Player;
		if ( !player.IsValid() ) return;
		if ( player.Ability.IsValid() ) player.Ability.GameObject.Destroy();
		player.Ability = null;

		if ( classless is not { } stats ) return;
		(player.WalkSpeed, player.RunSpeed, player.JumpForce) = (stats.Walk, stats.Run, stats.Jump);
		var health = Components.Get<HealthComponent>();
		if ( health.IsValid() ) health.MaxHealth = health.Health = stats.Health;
	}

	/// <summary>
	/// Shows the class select on this client's HUD; it runs on the owner.
	/// </summary>
	[Rpc.Owner]
	public void OpenClassSelect()
	{
		if ( IsProxy ) return;

		var hud = Scene.GetAllComponents<HUD>().FirstOrDefault();
		if ( hud?.Panel == null || hud.Panel.Children.OfType<ClassSelect>().Any() ) return;

		hud.Panel.AddChild( new ClassSelect { Inventory = this } );
	}

	/// <summary>
	/// Picks a class: the gamemode's OnPlayerClassSelect, its inventory rules, the class's
	/// health, speeds and ability, then AfterPlayerClassSelect.
	/// </summary>
	public void AddClass( PlayerClass playerClass )
	{
		if ( playerClass == null ) return;

		var gamemode = GameSystem.GetGamemode();
		gamemode?.OnPlayerClassSelect( this );

		var health = Components.Get<HealthComponent>();
		var player = Player;
		if ( SelectedClass == null && health.IsValid() && player.IsValid() )
			classless = (health.MaxHealth, player.WalkSpeed, player.RunSpeed, player.JumpForce);

		SelectedClass = playerClass;
		if ( gamemode?.ClearInventoryOnClassSelect() ?? true ) ClearAll();
		if ( gamemode?.GiveWeaponInClassSelect() ?? true ) AddItem( playerClass.WeaponData );
		if ( gamemode?.GiveGravGunInClassSelect() ?? true )
			AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "gravgun" ) );

		if ( health.IsValid() )
		{
			health.MaxHealth = playerClass.Health;
			health.Health = playerClass.Health;
		}

		if ( player.IsValid() )
		{
			player.WalkSpeed = playerClass.WalkSpeed;
			player.RunSpeed = playerClass.RunSpeed;
			player.JumpForce = playerClass.JumpForce;

			if ( player.Ability.IsValid() ) player.Ability.GameObject.Destroy();
			player.Ability = playerClass.AbilityPrefab.IsValid()
				? playerClass.AbilityPrefab.Clone( WorldTransform, GameObject, true, playerClass.ClassName ).Components.Get<ClassAbility>( FindMode.EverythingInSelfAndDescendants )
				: null;
		}

		gamemode?.AfterPlayerClassSelect( this );
	}
}
