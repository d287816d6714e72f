/*
 * Runs a team deathmatch round as a loop of phases held in CurrentPlayingState, whose setter
 * routes through SetState. On the host, each playing update checks players and calls Timer. Once
 * NextState allows it, Timer moves None to Building and Building to Fighting. Each phase change
 * dispatches an event, resets health and inventories, and restarts NextState from the game
 * system's build or fight time. The round ends when one team's summed kills reach KillsToWin,
 * after which that team's players get a win stat.
 */
using Sandbox;
using Sandbox.Events;
using System;
using System.Linq;

namespace Fortwars;

/// <summary>
/// Team Deathmatch
/// </summary>
public sealed class TDM : Gamemode
{
	public override bool GiveGravGunInClassSelect()
	{
		return false;
	}

	/// <summary>
	/// Class selection hands out a weapon only while fighting; during building the propgun and
	/// physgun come from OnBuildMode and OnPlayerSpawn instead.
	/// </summary>
	public override bool GiveWeaponInClassSelect()
	{
		return CurrentPlayingState == PlayingState.Fighting;
	}

	public override bool ClearInventoryOnClassSelect()
	{
		return CurrentPlayingState == PlayingState.Fighting;
	}

	public override bool UseTeamSpawnPoints()
	{
		return true;
	}

	public override bool FriendlyFireEnabled()
	{
		return false;
	}

	/// <summary>
	/// Players may pick a spawn point only during building, while DestroySpawnPointIfSet reports
	/// true during fighting.
	/// </summary>
	public override bool AllowSpawnPointSelection()
	{
		return CurrentPlayingState == PlayingState.Building;
	}

	public override bool DestroySpawnPointIfSet()
	{
		return CurrentPlayingState == PlayingState.Fighting;
	}

	/// <summary>
	/// Both flags are false when there is no game system or the current gamemode is not TDM.
	/// </summary>
	public static bool IsBuilding => GameSystem.GetGameSystem()?.CurrentGamemode is TDM tdm &&
		tdm.CurrentPlayingState == PlayingState.Building;
	public static bool IsFighting => GameSystem.GetGameSystem()?.CurrentGamemode is TDM tdm &&
		tdm.CurrentPlayingState == PlayingState.Fighting;

	public override bool UseTeams() => true;

	/// <summary>
	/// CanSwitchToNextState sums each team's kills against this; with 10, a team whose players have
	/// 6 and 4 kills wins.
	/// </summary>
	[Property, Sync(SyncFlags.FromHost), DefaultValue(10)]
	public int KillsToWin { get; set; } = 10;
	[Sync(SyncFlags.FromHost)]
	public Team? WinningTeam { get; set; }

	public enum PlayingState
	{
		None = 0,
		Building = 1,
		Fighting = 2
	}

	/// <summary>
	/// Written only through SetState, so every change to it runs the phase setup.
	/// </summary>
	private PlayingState _currentPlayingState;
	[Property, Sync(SyncFlags.FromHost | SyncFlags.Query)]
	public PlayingState CurrentPlayingState
	{
		get => _currentPlayingState;
		set => SetState( value );
	}

	/// <summary>
	/// Restarted when a fight begins and shown as elapsed time by GetTimerText.
	/// </summary>
	private TimeSince _fightStartTime;

	private void SetState( PlayingState state )
	{
		// Setting the same phase again is ignored, so setup and the timer reset run only on a real
		// change.
		if ( _currentPlayingState == state ) return;

		Log.Info( $"CurrentPlayingState: {_currentPlayingState} -> {state}" );
		// The field changes before the game-system check, so the phase still updates when setup is
		// skipped.
		_currentPlayingState = state;

		var gameSystem = GameSystem.GetGameSystem();
		if ( !gameSystem.IsValid() ) return;

		// None has no case, so returning to None runs no setup and leaves NextState as it was.
		switch ( state )
		{
			case PlayingState.Building:
				if (IsHost)
				{
					Scene.Dispatch( new OnBuildMode() );
				}
				OnBuildMode();
				NextState = gameSystem.BuildTime;
				break;
			case PlayingState.Fighting:
				if ( IsHost )
				{
					Scene.Dispatch( new OnFightMode() );
				}
				OnFightMode();
				NextState = gameSystem.FightTime;
				_fightStartTime = 0;
				break;
		}
	}

	public override void OnWaiting()
	{
		// A round sent back to waiting starts over from the build phase.
		CurrentPlayingState = PlayingState.None;
		base.OnWaiting();
	}

	public override void OnPlayingUpdate()
	{
		base.OnPlayingUpdate();

		var gameSystem = GameSystem.GetGameSystem();
		// Clients stop here; phase checks and timing run only on the host.
		if ( !IsHost || !gameSystem.IsValid() ) return;

		switch ( CurrentPlayingState )
		{
			case PlayingState.Building:
				gameSystem.CheckForPlayers();
				break;
			case PlayingState.Fighting:
				gameSystem.CheckForPlayers();
				break;
		}
		Timer();
	}

	protected override void OnStart()
	{
		base.OnStart();

		// The mines are copied into a list first, so the loop walks a fixed list while their
		// objects are destroyed.
		var mines = Scene.GetAll<RollerMine>().ToList();
		foreach (var mine in mines)
		{
			mine.GameObject.Destroy();
		}
	}

	public override bool CanSwitchToNextState( GameSystem.GameState state )
	{
		// Players whose TeamComponent is null form a group of their own. The first group, in order
		// of first appearance, whose summed kills reach KillsToWin is taken as the winner.
		var winners = Scene.GetAll<PlayerController>()
			.GroupBy( x => x.TeamComponent?.Team )
			.ToList()
			.FirstOrDefault( x => x.Sum( y => y.Kills ) >= KillsToWin );

		if ( winners != null )
		{
			var team = winners.Key.ToString();

			var kills = winners.Sum( x => x.Kills );
			WinningTeam = winners.Key;

			PopupHolder.BroadcastPopup( $"{team} wins with {kills} kills!", 5 );
			return true;
		}

		return base.CanSwitchToNextState( state );
	}

	public override void OnEnding()
	{
		if (IsHost)
		{
			if ( WinningTeam.HasValue )
			{
				// Only the host credits wins, and only players whose team equals WinningTeam.
				var players = Scene.GetAll<PlayerController>().Where( x => x.TeamComponent?.Team == WinningTeam.Value ).ToList();

				foreach ( var player in players )
				{
					if ( player.IsValid() )
					{
						player.IncrementWinStat();
					}
				}
			}
		}

		base.OnEnding();
	}

	public override string GetTimerText()
	{
		if ( CurrentPlayingState == PlayingState.Fighting )
		{
			// Fighting counts up from its start. The mm field shows minutes within the hour only,
			// so 3725 seconds reads 02:05.
			return $"{TimeSpan.FromSeconds( _fightStartTime ):mm\\:ss}";
		}

		return $"{TimeSpan.FromSeconds( NextState.Relative ):mm\\:ss}";
	}


	public override string GetStateText()
	{
		if ( CurrentPlayingState == PlayingState.None ) return base.GetStateText();

		// Ending and Ended fall back to the base text even while a phase is still set.
		if ( CurrentState == GameSystem.GameState.Ending || CurrentState == GameSystem.GameState.Ended )
			return base.GetStateText();

		switch ( CurrentPlayingState )
		{
			case PlayingState.Building:
				return "Build mode";
			case PlayingState.Fighting:
				return "Fight mode";
			default:
				return base.GetStateText();
		}
	}

	private void Timer()
	{
		if ( !IsHost || !NextState ) return;

		// The timer never advances from Fighting; only None and Building move on when NextState is
		// due.
		if ( CurrentPlayingState == PlayingState.Fighting ) return;

		SwitchToNextState();
	}

	private void SwitchToNextState()
	{
		switch ( CurrentPlayingState )
		{
			case PlayingState.None:
				CurrentPlayingState = PlayingState.Building;
				break;
			case PlayingState.Building:
				CurrentPlayingState = PlayingState.Fighting;
				break;
			case PlayingState.Fighting:
				CurrentPlayingState = PlayingState.Building;
				break;
			default:
				CurrentPlayingState = PlayingState.Building;
				break;
		}
	}

	private void OnBuildMode()
	{
		var gameSystem = GameSystem.GetGameSystem();
		if ( !IsHost || !gameSystem.IsValid() ) return;

		gameSystem.SetTeams();
		gameSystem.BalanceTeams();
		Scene.GetAll<HealthComponent>().ToList()?.ForEach( x => x.ResetHealth() );
		// Every inventory loses its chosen class and items, then gets the propgun and physgun,
		// found by resource name, and is sent to class select.
		Scene.GetAll<Inventory>().ToList()?.ForEach( x =>
		{
			x.ClearSelectedClass();
			x.ClearAll();


			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "propgun" ) );
			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "physgun" ) );
			x.OpenClassSelect();
		});

		gameSystem.DeleteSetSpawn();
		PopupHolder.BroadcastPopup( Game.Random.FromList( gameSystem.BuildModePopups ), 10 );
	}

	private void OnFightMode()
	{
		var gameSystem = GameSystem.GetGameSystem();
		if ( !IsHost || !gameSystem.IsValid() ) return;

		gameSystem.BroadcastFightAlarm();

		Scene.GetAll<HealthComponent>().ToList()?.ForEach( x => x.ResetHealth() );
		// Players with no selected class enter the fight with an empty inventory.
		Scene.GetAll<Inventory>().ToList()?.ForEach( x =>
		{
			x.ClearAll();

			if ( x.SelectedClass is not null )
				x.AddItem( x.SelectedClass.WeaponData );
		} );

		PopupHolder.BroadcastPopup( Game.Random.FromList( gameSystem.FightModePopups ), 10 );
	}

	public override void OnPlayerSpawn( GameObject gameObject )
	{
		var gameSystem = GameSystem.GetGameSystem();
		if ( !gameSystem.IsValid() ) return;

		// Loadouts are given only in active states; Waiting, Ending and Ended go straight to the
		// base spawn.
		if ( CurrentState is not GameSystem.GameState.Waiting and not GameSystem.GameState.Ended and not GameSystem.GameState.Ending )
		{
			if ( gameObject.Components.TryGet<PlayerController>( out var playerController ) )
			{
				var inventory = playerController.Inventory;
				// An invalid inventory returns here, which also skips base.OnPlayerSpawn.
				if ( !inventory.IsValid() ) return;

				if ( CurrentPlayingState == PlayingState.Building )
				{
					inventory.OpenClassSelect();

					inventory.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "propgun" ) );
					inventory.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "physgun" ) );
				}
				else if ( CurrentPlayingState == PlayingState.Fighting )
				{
					inventory.OpenClassSelect();

					if ( inventory.SelectedClass is not null )
						inventory.AddItem( inventory.SelectedClass.WeaponData );
				}
			}
		}

		base.OnPlayerSpawn( gameObject );
	}
}
