namespace Fortwars;

/// <summary>
/// Gun game mode: each kill of another player moves the killer one step along WeaponProgression,
/// and a kill made while holding the last entry wins the round.
/// </summary>
public sealed class GunGame : Gamemode, IGameEventHandler<PlayerDeath>
{
	/// <summary>
	/// Entries are matched against WeaponData resource names; an entry with no match leaves that
	/// level empty-handed, and the list's length sets how many kills win.
	/// </summary>
	[Property, Description( "The progression of weapons players must get kills with to win" )]
	public List<string> WeaponProgression{get;set;} = new()
	{
		"pistol",           // Level 0
		"pistolsilenced",   // Level 1
		"neogun",           // Level 2
		"mp5",              // Level 3
		"sniper",           // Level 4
		"auto-sniper",      // Level 5
		"shotgun",          // Level 6
		"lmg",              // Level 7
		"m4a4",             // Level 8
		"ak47",             // Level 9
		"testweapon",       // Level 10
		"grenadier",        // Level 11
		"rocketman",        // Level 12
		"samauri"           // Level 13
	};

	public override bool UseTeamSpawnPoints() => false;
	public override bool FriendlyFireEnabled() => true;
	public override bool UseTeams() => false;
	public override bool AllowSpawnPointSelection() => false;
	public override bool ClearInventoryOnClassSelect() => false;
	public override bool GiveWeaponInClassSelect() => false;

	[Sync( SyncFlags.FromHost )]
	public PlayerController Winner { get; set; }

	// Track each player's current weapon level
	private Dictionary<PlayerController, int> playerWeaponLevels = new();

	public override bool CanSwitchToNextState( GameSystem.GameState state )
	{
		// A set Winner ends the round at once, whatever the base rule says, and the popup is
		// broadcast every time this check passes.
		if ( Winner.IsValid() )
		{
			PopupHolder.BroadcastPopup( $"{Winner?.Network?.Owner?.DisplayName} wins Gun Game!", 5 );

			return true;
		}

		return base.CanSwitchToNextState( state );
	}

	public override void OnEnding()
	{
		if ( IsHost && Winner.IsValid() )
		{
			// Only the host records the win, so the stat is counted once rather than by every
			// client.
			Winner.IncrementWinStat();
		}

		base.OnEnding();
	}

	protected override void OnStart()
	{
		base.OnStart();

		// Destroy all walls and mines on gamemode start
		foreach ( var wall in Scene.GetAll<WallComponent>().ToList() )
		{
			wall.GameObject.Destroy();
		}

		foreach ( var mine in Scene.GetAll<RollerMine>().ToList() )
		{
			mine.GameObject.Destroy();
		}

		// Reset all player progression
		playerWeaponLevels.Clear();
	}

	public override void OnPlaying()
	{
		base.OnPlaying();

		// Progression lives only on the host; clients keep an empty dictionary and must not assign
		// levels or spawns.
		if ( !IsHost )
		{
			return;
		}

		// Initialize all players with level 0 weapons
		foreach ( var player in Scene.GetAll<PlayerController>() )
		{
			// Players already tracked keep their level here, yet all of them are still handed the
			// level 0 weapon below.
			if ( !playerWeaponLevels.ContainsKey( player ) )
			{
				playerWeaponLevels[player] = 0;
			}

			var availableSpawnPoints = Scene.GetAll<TeamSpawnPoint>()
				.Where( x => x.Tags.Has( "deathmatch" ) )
				.ToList();

			// Falls back to any spawn point when none is tagged deathmatch; with no spawn points
			// at all the player is placed at a default Transform.
			var spawnPoints = availableSpawnPoints.Any() ? availableSpawnPoints : Scene.GetAll<TeamSpawnPoint>().ToList();

			var randomSpawnPoint = Game.Random.FromList( spawnPoints )?.WorldTransform ?? new Transform();

			player.SetWorld( randomSpawnPoint );

			// Give level 0 weapon
			GiveWeaponForLevel( player, 0 );
		}
	}

	public override void OnPlayerSpawn( GameObject gameObject )
	{
		// Outside active play the base spawn logic alone runs, so no progression weapon is given.
		if ( CurrentState == default || CurrentState == GameSystem.GameState.Waiting || CurrentState == GameSystem.GameState.Ended || CurrentState == GameSystem.GameState.Ending )
		{
			base.OnPlayerSpawn( gameObject );

			return;
		}

		var player = gameObject.Components.Get<PlayerController>( FindMode.EnabledInSelf );

		if ( player == null )
		{
			return;
		}

		// Give player their current level weapon
		if ( playerWeaponLevels.TryGetValue( player, out var currentLevel ) )
		{
			GiveWeaponForLevel( player, currentLevel );
		}
		else
		{
			// First spawn - give level 0 weapon
			playerWeaponLevels[player] = 0;
			GiveWeaponForLevel( player, 0 );
		}

		base.OnPlayerSpawn( gameObject );
	}

	[Description( "Handle player death events to progress weapon levels" )]
	void IGameEventHandler<PlayerDeath>.OnGameEvent( PlayerDeath eventArgs )
	{
		if ( !IsHost ) return;

		// Get the victim (player who died)
		var victim = eventArgs.Player;

		if ( !victim.IsValid() ) return;

		// Get the attacker 
		var attackerObject = eventArgs.Attacker;

		if ( !attackerObject.IsValid() ) return;

		// Get the attacker's PlayerController
		var attacker = attackerObject.Root?.Components?.Get<PlayerController>();

		// Kills of oneself and kills by non-players never advance anyone.
		if ( !attacker.IsValid() || attacker == victim ) return; // No self-kills for progression

		// Initialize attacker if not tracked
		if ( !playerWeaponLevels.TryGetValue( attacker, out int currentLevel ) )
		{
			currentLevel = 0;
			playerWeaponLevels[attacker] = currentLevel;
		}

		// Increment attacker's weapon level
		var newLevel = currentLevel + 1;

		// Check if player reached max level (won)
		if ( newLevel >= WeaponProgression.Count )
		{
			Winner = attacker;
			return;
		}

		// Give new weapon
		playerWeaponLevels[attacker] = newLevel;

		// Give the weapon to the player - owner authoritative
		GiveWeaponForLevelRpc( attacker, newLevel );

		// Show progression notification
		var weaponName = WeaponProgression[newLevel];
		ShowProgressNotification( attacker, newLevel, weaponName );
	}

	[Rpc.Owner( NetFlags.Reliable )]
	private void GiveWeaponForLevelRpc( PlayerController player, int level )
	{
		GiveWeaponForLevel( player, level );
	}

	[Rpc.Broadcast( NetFlags.Reliable )]
	private void ShowProgressNotification( PlayerController player, int level, string weaponName )
	{
		// Shown only on the client of the player who levelled up.
		if ( !player.IsValid() || player.IsProxy ) return;
		Log.Info( $"Level {level + 1}/{WeaponProgression.Count}: {weaponName}" );
	}

	[Description( "Gives a player the weapon for their current level" )]
	private void GiveWeaponForLevel( PlayerController player, int level )
	{
		if ( !player.IsValid() ) return;

		var inventory = player.Inventory;

		// Out-of-range levels do nothing, so the inventory is left untouched rather than cleared.
		if ( !inventory.IsValid() || level < 0 || level >= WeaponProgression.Count )
		{
			return;
		}

		// Clear inventory first
		inventory.ClearAll();

		// Get weapon by resource name
		var weaponResourceName = WeaponProgression[level];
		var weaponData = ResourceLibrary.GetAll<WeaponData>()
			.FirstOrDefault( x => x.ResourceName == weaponResourceName );

		if ( weaponData != null )
		{
			inventory.AddItem( weaponData );
		}
		else
		{
			Log.Warning( $"Weapon '{weaponResourceName}' not found in ResourceLibrary" );
		}
	}

	// Helper method to get player's current level
	public int GetPlayerLevel( PlayerController player )
	{
		// Players not yet tracked report level 0, the same as a fresh start.
		return playerWeaponLevels.TryGetValue( player, out var level ) ? level : 0;
	}

	[Description( "Gets the total number of weapon levels" )]
	public int GetMaxLevel() => WeaponProgression.Count;
}
