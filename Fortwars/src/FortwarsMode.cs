/*
 * Runs a Fortwars round as a build phase, then a fight phase, then overtime build and fight phases
 * that alternate. The host drives the cycle. OnPlaying sets Building, and each OnPlayingUpdate
 * runs the game system's checks for the current phase before Timer advances the state once
 * NextState has elapsed. Every phase change goes through the CurrentPlayingState setter. On the
 * host, the setter dispatches a scene event, calls the matching private method to reset health and
 * re-equip inventories, and restarts NextState from the game system's length for that phase.
 * IsBuilding and IsFighting let the base hooks and other code ask which phase is active.
 */
using Sandbox.Events;

namespace Fortwars;

public sealed class FortwarsMode : Gamemode
{
	/// <summary>
	/// Both flags are false when there is no game system or the current gamemode is not a
	/// FortwarsMode, so no phase reads as active outside this mode.
	/// </summary>
	public static bool IsBuilding =>
		GameSystem.GetGameSystem()?.CurrentGamemode is FortwarsMode fw &&
		(fw.CurrentPlayingState == PlayingState.Building || fw.CurrentPlayingState == PlayingState.OvertimeBuilding);

	public static bool IsFighting =>
		GameSystem.GetGameSystem()?.CurrentGamemode is FortwarsMode fw &&
		(fw.CurrentPlayingState == PlayingState.Fighting || fw.CurrentPlayingState == PlayingState.OvertimeFighting);
	/// <summary>
	/// Class selection hands out weapons and clears the inventory only while fighting. Choosing a
	/// spawn point is allowed only while building, and a set spawn point is destroyed once
	/// fighting.
	/// </summary>
	public override bool GiveWeaponInClassSelect() => IsFighting;
	public override bool ClearInventoryOnClassSelect() => IsFighting;
	public override bool UseTeams() => true;
	public override bool AllowSpawnPointSelection() => IsBuilding;
	public override bool DestroySpawnPointIfSet() => IsFighting;
	public override bool UseTeamSpawnPoints() => true;
	
	/// <summary>
	/// Starts at None, so the first assignment of Building counts as a change and runs the phase
	/// setup.
	/// </summary>
	private PlayingState _currentPlayingState = PlayingState.None;
	[Sync( SyncFlags.FromHost | SyncFlags.Query ), Property] public PlayingState CurrentPlayingState
	{
		get => _currentPlayingState;
		set { 
			Log.Info( $"CurrentPlayingState: {_currentPlayingState} -> {value}" );
			// The log line comes before this check, so repeated assignments are logged, but they
			// neither re-dispatch events nor restart the timer.
			if ( _currentPlayingState == value ) return;
			_currentPlayingState = value;
			
			var gs = GameSystem.GetGameSystem();
			if (!gs.IsValid()) return;
			
			// None has no case: assigning it only stores the value and leaves NextState as it was.
			// OvertimeFighting reuses FightTime, while OvertimeBuilding has its own BuildOvertime
			// length.
			switch (value)
			{
				case PlayingState.Building:
					// Only the host dispatches the event. The private phase methods called next
					// also return early on non-host machines.
					if (IsHost) GameEvent.Dispatch(Scene, new OnBuildMode());
					OnBuildMode();
					NextState = gs.BuildTime;
					break;
				case PlayingState.Fighting:
					if (IsHost) GameEvent.Dispatch(Scene, new OnFightMode());
					OnFightMode();
					NextState = gs.FightTime;
					break;
				case PlayingState.OvertimeBuilding:
					if (IsHost) GameEvent.Dispatch(Scene, new OnGameOvertimeBuild());
					OnOvertimeBuild();
					NextState = gs.BuildOvertime;
					break;
				case PlayingState.OvertimeFighting:
					if (IsHost) GameEvent.Dispatch(Scene, new OnGameOvertimeFight());
					OnOvertimeFight();
					NextState = gs.FightTime;
					break;
			}
		}
	}
	
	/// <summary>
	/// Equips a player who spawns mid-round. Nothing is equipped in Waiting, Ending or Ended, or
	/// when the object has no enabled PlayerController. An invalid inventory returns before
	/// base.OnPlayerSpawn runs.
	/// </summary>
	public override void OnPlayerSpawn( GameObject gameObject )
	{
		var gs = GameSystem.GetGameSystem();
		if (!gs.IsValid()) return;
		
		if ( CurrentState != GameSystem.GameState.Waiting && CurrentState != GameSystem.GameState.Ended 
		     && CurrentState != GameSystem.GameState.Ending && gameObject.Components.TryGet<PlayerController>( out var playerController, FindMode.EnabledInSelf ) )
		{
			var inv = playerController.Inventory;
			if (!inv.IsValid()) return;
			
			if (CurrentPlayingState == PlayingState.Building || CurrentPlayingState == PlayingState.OvertimeBuilding)
			{
				inv.OpenClassSelect();
				
				var propgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(x => x.ResourceName == "propgun");
				inv.AddItem( propgun );
				
				var physgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(x => x.ResourceName == "physgun");
				inv.AddItem( physgun );
			}

			if (CurrentPlayingState == PlayingState.Fighting || CurrentPlayingState == PlayingState.OvertimeFighting)
			{
				inv.OpenClassSelect();
				// The class weapon is added only if a class was already chosen. The gravgun is
				// added either way.
				if (inv.SelectedClass != null) inv.AddItem(inv.SelectedClass.WeaponData);
				
				var gravgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(x => x.ResourceName == "gravgun");
				playerController.Inventory.AddItem( gravgun );
			}
		}

		base.OnPlayerSpawn( gameObject );
	}

	public override string GetTimerText()
	{
		// NextState.Relative is the number of seconds left. For example, 95 seconds formats as
		// "01:35".
		var timeSpan = TimeSpan.FromSeconds(NextState.Relative);
		return $"{timeSpan:mm\\:ss}";
	}

	public override string GetStateText()
	{
		if ( CurrentPlayingState == PlayingState.None ) return base.GetStateText();

		// Once the game is ending or has ended, the base text wins over the phase name.
		if ( CurrentState == GameSystem.GameState.Ending || CurrentState == GameSystem.GameState.Ended )
		{
			return base.GetStateText();
		}
		switch ( CurrentPlayingState )
		{
			case PlayingState.Building: return "Build mode";
			case PlayingState.Fighting: return "Fight mode";
			// Overtimes is incremented at the end of OnOvertimeBuild, so this label shows the
			// count that includes the current overtime.
			case PlayingState.OvertimeBuilding: return $"Overtime Build {GameSystem.GetGameSystem()?.Overtimes}";
			case PlayingState.OvertimeFighting: return $"Overtime Fight {GameSystem.GetGameSystem()?.Overtimes}";
		}
		
		return base.GetStateText();
	}
	
	public override void OnWaiting()
	{
		// A round sent back to waiting starts over from the build phase.
		CurrentPlayingState = PlayingState.None;
		base.OnWaiting();
	}

	public override void OnPlaying()
	{
		// Only the host starts the cycle. Other machines receive the state through the synced
		// property.
		if ( !IsHost ) return;
		
		CurrentPlayingState = PlayingState.Building;
	}

	public override void OnPlayingUpdate()
	{
		base.OnPlayingUpdate();

		var gs = GameSystem.GetGameSystem();
		if (!IsHost || !gs.IsValid()) return;
		
		switch ( CurrentPlayingState )
		{
			case PlayingState.Building:
				gs.CheckForPlayers();
				break;
			// Only the fight phases check for a winning team. Build phases only check the player
			// count.
			case PlayingState.Fighting:
				gs.CheckForPlayers();
				gs.CheckForWinningTeam();
				break;
			case PlayingState.OvertimeBuilding:
				gs.CheckForPlayers();
				break;
			case PlayingState.OvertimeFighting:
				gs.CheckForWinningTeam();
				gs.CheckForPlayers();
				break;
		}
		
		// Timer runs after the checks, so a phase that ends the game on this tick has already done
		// so before any transition.
		Timer();
	}
	
	
	/// <summary>
	/// Waits until NextState has elapsed. The order is Building, Fighting, OvertimeBuilding,
	/// OvertimeFighting, then back to OvertimeBuilding, so overtime keeps alternating until the
	/// game system ends the round. None never advances.
	/// </summary>
	private void Timer()
	{
		if ( !IsHost || !NextState ) return;

		
		switch ( CurrentPlayingState )
		{
			case PlayingState.Building:
				CurrentPlayingState = PlayingState.Fighting;
				break;
			case PlayingState.Fighting:
				CurrentPlayingState = PlayingState.OvertimeBuilding;
				break;
			case PlayingState.OvertimeBuilding:
				CurrentPlayingState = PlayingState.OvertimeFighting;
				break;
			case PlayingState.OvertimeFighting:
				CurrentPlayingState = PlayingState.OvertimeBuilding;
				break;
		}
	}

	public override void OnEnding()
	{
		var gs = GameSystem.GetGameSystem();
		if ( IsHost && gs.IsValid())
		{
			var winningTeam = gs.GetWinningTeam();
			gs.OnTeamWon(winningTeam);
		
			// Every player whose team matches the winner gets a win stat. Players without a team
			// component compare as null.
			var players = Scene.GetAll<PlayerController>().Where(x => x.TeamComponent?.Team == winningTeam).ToList();
			foreach ( var player in players ) if (player.IsValid()) player.IncrementWinStat();
			
			PopupHolder.BroadcastPopup( $"{winningTeam} Team has won the game!", 20 );
		}
	
		base.OnEnding();
	}
	
	/// <summary>
	/// Full setup for the first build phase. It assigns and balances teams, resets health, and
	/// clears each inventory and its selected class. It then gives the propgun and physgun, reopens
	/// class select, and removes set spawns.
	/// </summary>
	private void OnBuildMode()
	{
		var gs = GameSystem.GetGameSystem();
		if ( !IsHost || !gs.IsValid()) return;
		
		gs.SetTeams();
	
		gs.BalanceTeams();
		
		Scene.GetAll<HealthComponent>()?.ToList()?.ForEach( x =>
		{
			x.ResetHealth();
		} );
	
		Scene.GetAll<Inventory>()?.ToList()?.ForEach( x =>
		{
			x.ClearSelectedClass();
			x.ClearAll();
		
			var propgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "propgun");
			x.AddItem( propgun );
			
			
			var physgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "physgun");
			x.AddItem( physgun );
			
			x.OpenClassSelect();
		} );
		
		gs.DeleteSetSpawn();
		
		PopupHolder.BroadcastPopup( Game.Random.FromList(gs.BuildModePopups), 10 );
	}
	
	/// <summary>
	/// Every inventory is cleared and gets the gravgun. The selected class weapon is added first
	/// when one has been chosen.
	/// </summary>
	private void OnFightMode()
	{
		var gs = GameSystem.GetGameSystem();
		if ( !IsHost || !gs.IsValid()) return;
		
		gs.BroadcastFightAlarm();
	
		Scene.GetAll<HealthComponent>()?.ToList().ForEach( x =>
		{
			x.ResetHealth();
		} );
	
		Scene.GetAll<Inventory>()?.ToList().ForEach( x =>
		{
			x.ClearAll();
			if ( x.SelectedClass != null )
			{
				x.AddItem( x.SelectedClass.WeaponData );
				var gravgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "gravgun");
				x.AddItem( gravgun );
			}
			else if ( x.SelectedClass == null )
			{
				var gravgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "gravgun");
				x.AddItem( gravgun );
			}
		} );
		
		PopupHolder.BroadcastPopup( Game.Random.FromList(gs.FightModePopups), 10 );
	}
	
	/// <summary>
	/// Unlike OnBuildMode, this keeps teams and selected classes and does not reopen class select.
	/// It destroys each player's RespawnPoint instead of calling DeleteSetSpawn.
	/// </summary>
	private void OnOvertimeBuild()
	{
		var gs = GameSystem.GetGameSystem();
		if ( !IsHost || !gs.IsValid()) return;
		
		Scene.GetAll<HealthComponent>()?.ToList().ForEach( x =>
		{
			x.ResetHealth();
		} );
	
		Scene.GetAll<Inventory>()?.ToList().ForEach( x =>
		{
			x.ClearAll();
		
			var propgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "propgun");
			x.AddItem( propgun );
			
			var physgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "physgun");
			x.AddItem( physgun );
		} );

		Scene.GetAll<PlayerController>()?.ToList().ForEach(x =>
		{
			if (!x.RespawnPoint.IsValid()) return;
			x.RespawnPoint.Destroy();
		});
		
		PopupHolder.BroadcastPopup( "Overtime build started!", 10 );
		PopupHolder.BroadcastPopup( Game.Random.FromList(gs.BuildModePopups), 10 );

		// Incremented last, after both popups are sent.
		gs.Overtimes++;
	}
	
	private void OnOvertimeFight()
	{
		var gs = GameSystem.GetGameSystem();
		if ( !IsHost || !gs.IsValid()) return;
		
		gs.BroadcastFightAlarm();
		
		Scene.GetAll<HealthComponent>()?.ToList().ForEach( x =>
		{
			x.ResetHealth();
		} );
		
		Scene.GetAll<Inventory>()?.ToList().ForEach( x =>
		{
			x.ClearAll();
			// The class chosen during the first build phase carries over, because the overtime
			// build does not clear it.
			if ( x.SelectedClass != null )
			{
				x.AddItem( x.SelectedClass.WeaponData );
			}
			
			var gravgun = ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "gravgun");
			x.AddItem( gravgun );
		} );
		
		
		PopupHolder.BroadcastPopup( "Overtime fight started!", 10 );
		PopupHolder.BroadcastPopup( Game.Random.FromList(gs.FightModePopups), 10 );
	}
	
	/// <summary>
	/// None means no phase has started. It is used before play begins and after OnWaiting resets
	/// the round.
	/// </summary>
	public enum PlayingState
	{
		None,
		Building,
		Fighting,
		OvertimeBuilding,
		OvertimeFighting
	}
}
