/*
 * Host-only hooks that run on entering each game state; a derived gamemode can override them.
 * OnWaiting resets players, restores every health component and clears every team, while OnPlaying
 * assigns and balances teams when the mode uses them. OnEnding sets the countdown to the next
 * state, empties inventories, resets health, may open voting and restores per-team held times.
 * OnEnded and the per-tick update hooks do nothing here.
 */
using Sandbox;
using System.Linq;

namespace Fortwars;

public abstract partial class Gamemode
{
	public virtual void OnWaiting()
	{
		var gamesystem = GameSystem.GetGameSystem();
		// Clients return at once, and so does the host when no valid game system exists, so
		// nothing below is reset.
		if ( !IsHost || !gamesystem.IsValid() ) return;
		gamesystem.ResetPlayers();

		Log.Info( "Waiting for players..." );
		Log.Info( "Display Winning Team" );

		// ToList copies the scene query into a list before ForEach calls ResetHealth on each
		// component.
		Scene.GetAll<HealthComponent>()?.ToList()?.ForEach( x => x.ResetHealth() );
		Scene.GetAll<TeamComponent>()?.ToList()?.ForEach( x => x.SetTeam( Team.None ) );
	}

	// OnPlaying Function
	public virtual void OnPlaying()
	{
		if ( IsHost && UseTeams() )
		{
			GameSystem gamesystem = GameSystem.GetGameSystem();
			if (!gamesystem.IsValid())
				return;
			gamesystem.SetTeams();
			gamesystem.BalanceTeams();
		}
	}

	public virtual void OnEnding()
	{
		if ( IsHost )
		{
			// NextState is a TimeUntil, so this int is a count of seconds from now, falling back
			// to 30 when GameSystem.Instance is invalid; the setter itself drops the value if
			// GetGameSystem finds no valid system.
			NextState = GameSystem.Instance.IsValid() ? (int)GameSystem.Instance.EndTime : 30;

			GameSystem gamesystem = GameSystem.GetGameSystem();
			if ( !gamesystem.IsValid() ) return;

			gamesystem.BroadcastWinMusic();
			gamesystem.DeleteSetSpawn();

			// Each inventory loses its items and its selected class.
			Scene.GetAll<Inventory>()?.ToList()?.ForEach( x =>
			{
				x.ClearAll();
				x.ClearSelectedClass();
			} );

			Scene.GetAll<HealthComponent>()?.ToList()?.ForEach( x => x.ResetHealth() );

			// Map voting opens if either gamemode or map voting is allowed.
			if ( gamesystem.AllowGamemodeVotingSync || gamesystem.AllowMapVotingSync )
			{
				gamesystem.OpenMapVoting();
			}

			gamesystem.DeleteClassSelect();

			// Held times go back to their Init values and the overtime count to zero, so the next
			// round starts from the configured values.
			gamesystem.RedTimeHeld = gamesystem.InitRedTimeHeld;
			gamesystem.BlueTimeHeld = gamesystem.InitBlueTimeHeld;
			gamesystem.YellowTimeHeld = gamesystem.InitYellowTimeHeld;
			gamesystem.GreenTimeHeld = gamesystem.InitGreenTimeHeld;
			gamesystem.Overtimes = 0;
		}
	}

	public virtual void OnEnded()
	{
	}

	// OnWaiting Update
	public virtual void OnWaitingUpdate()
	{
	}

	// OnPlaying Update
	public virtual void OnPlayingUpdate()
	{
	}

	// OnEnded Update
	public virtual void OnEndedUpdate()
	{
	}
}
