namespace Fortwars;

/// <summary>
/// Free for all: no teams, friendly fire on, players spawn at deathmatch spawn points, and the
/// first player to reach KillsToWin wins the round.
/// </summary>
public sealed class Deathmatch : Gamemode
{
	public override bool UseTeams() => false;
	public override bool UseTeamSpawnPoints() => false;
	public override bool FriendlyFireEnabled() => true;
	public override bool AllowSpawnPointSelection() => false;

	[Property, Sync( SyncFlags.FromHost ), DefaultValue( 20 )]
	public int KillsToWin { get; set; } = 20;

	[Sync( SyncFlags.FromHost )]
	public PlayerController Winner { get; set; }

	protected override void OnStart()
	{
		base.OnStart();

		foreach ( var wall in Scene.GetAll<WallComponent>().ToList() )
			wall.GameObject.Destroy();

		foreach ( var mine in Scene.GetAll<RollerMine>().ToList() )
			mine.GameObject.Destroy();

		// Each player's own prop limit, set on the host as the sibling modes do.
		var gameSystem = GameSystem.GetGameSystem();
		if ( IsHost && gameSystem.IsValid() ) gameSystem.CustomPropLimit = 20;
	}

	public override void OnPlaying()
	{
		base.OnPlaying();
		if ( !IsHost ) return;

		Winner = null;
		foreach ( var player in Scene.GetAll<PlayerController>() )
		{
			player.SpawnAt( Scene.GetAll<TeamSpawnPoint>().Where( x => x.Tags.Has( "deathmatch" ) ) );
			player.Inventory?.OpenClassSelect();
		}
	}

	public override bool CanSwitchToNextState( GameSystem.GameState state )
	{
		var winner = Scene.GetAll<PlayerController>()
			.Where( x => x.Kills >= KillsToWin )
			.OrderByDescending( x => x.Kills )
			.FirstOrDefault();

		if ( state == GameSystem.GameState.Playing && winner.IsValid() )
		{
			Winner = winner;
			PopupHolder.BroadcastPopup( $"{winner.Network?.Owner?.DisplayName} wins with {winner.Kills} kills!", 5 );
			return true;
		}

		return base.CanSwitchToNextState( state );
	}

	public override void OnEnding()
	{
		if ( IsHost && Winner.IsValid() )
			Winner.IncrementWinStat();

		base.OnEnding();
	}

	public override void OnPlayerSpawn( GameObject gameObject )
	{
		base.OnPlayerSpawn( gameObject );

		// During a round the class weapon comes back on every spawn.
		var inventory = gameObject.Components.Get<PlayerController>()?.Inventory;
		if ( CurrentState != GameSystem.GameState.Playing || !inventory.IsValid() ) return;
		inventory.OpenClassSelect();
		if ( inventory.SelectedClass is not null )
			inventory.AddItem( inventory.SelectedClass.WeaponData );
	}
}
