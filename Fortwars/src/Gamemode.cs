/*
 * Base component for gamemodes, combined with the state hooks of the same partial class. Host
 * status, current state and the next-state timer are read through the game system, and the timer
 * setter writes back to it. Virtual rule methods give defaults that subclasses override.
 * OnPlayerSpawn puts a spawning player on a balanced team during active play, and the text methods
 * format the timer and state for display.
 */
using Sandbox;
using System;

namespace Fortwars;

/// <summary>
/// This is a base class to derive a gamemode.
/// </summary>
public abstract partial class Gamemode : Component
{
	public bool IsHost => Networking.IsHost;
	/// <summary>
	/// Falls back to Initializing when no game system is found.
	/// </summary>
	public GameSystem.GameState CurrentState => GameSystem.GetGameSystem()?.State ?? GameSystem.GameState.Initializing;
	public static Gamemode GetGamemode() => GameSystem.GetGamemode();
	[Property, DefaultValue( 5f )]
	public float WaitingTime { get; set; } = 5f;
	[Property, DefaultValue( 2 )]
	public int PlayersToStart { get; set; } = 2;
    /// <summary>
    /// Reads 0 when there is no game system; a set with no valid system is silently ignored.
    /// </summary>
    public TimeUntil NextState { get => GameSystem.GetGameSystem()?.NextState ?? 0; set { var gs = GameSystem.GetGameSystem(); if ( gs.IsValid() ) gs.NextState = value; } }
    [Property, DefaultValue( false )]
	public bool SpawnNetworkedRagdolls { get; set; } = false;

	public virtual void OnPlayerSpawn( GameObject gameObject )
	{
		var gamesystem = GameSystem.GetGameSystem();
		if ( gameObject.Components.TryGet<PlayerController>( out var playerController ) )
		{
			// A team is given only outside Waiting, Ended and Ending, for example in Playing, and
			// the player is then moved to that team's spawn point.
			if ( UseTeams() && gamesystem.IsValid() && CurrentState != GameSystem.GameState.Waiting && CurrentState != GameSystem.GameState.Ended && CurrentState != GameSystem.GameState.Ending )
			{
				var team = gamesystem.GetBalancedTeamForNewPlayer();
				playerController.TeamComponent?.SetTeam( team );

				playerController.TeleportToTeamSpawnPoint();
			}
			else
			{
				// When teams are used but the state is Waiting, Ending or Ended, the player's
				// current team is left as it is.
				if ( !UseTeams() )
				{
					playerController.TeamComponent?.SetTeam( Team.None );
				}
			}
		}
	}

	/// <summary>
	/// By default a move into Playing is refused and every other state is allowed.
	/// </summary>
	public virtual bool CanSwitchToNextState( GameSystem.GameState state )
	{
		if ( state == GameSystem.GameState.Playing )
			return false;

		return true;
	}

	[Description( "When the class is selected, should the inventory be cleared?" )]
	public virtual bool ClearInventoryOnClassSelect() => true;

	[Description( "When we select a class, should we give the gravgun?" )]
	public virtual bool GiveGravGunInClassSelect() => true;

	[Description( "Should we give a weapon in the class select menu?" )]
	public virtual bool GiveWeaponInClassSelect() => true;

	[Description( "Should we use team spawn points?" )]
	public virtual bool UseTeamSpawnPoints() => true;

	[Description( "Is friendly fire enabled?" )]
	public virtual bool FriendlyFireEnabled() => false;

	[Description( "Does this gamemode use teams?" )]
	public virtual bool UseTeams() => true;

	[Description( "If our spawn point is set, should we destroy it?" )]
	public virtual bool DestroySpawnPointIfSet() => false;

	[Description( "Should we allow the player to select a spawn point?" )]
	public virtual bool AllowSpawnPointSelection() => true;

	[Description( "Returns the text to display in the timer." )]
	public virtual string GetTimerText()
	{
		var gamesystem = GameSystem.Instance;
		if (gamesystem.IsValid())
		{
			// While Waiting this shows time passed since NextState and counts up; otherwise it
			// shows time left. For 75 seconds the text is "01:15"; mm is only the minutes part, so
			// 3700 seconds shows "01:40".
			var time = gamesystem.State == GameSystem.GameState.Waiting ? gamesystem.NextState.Passed : gamesystem.NextState.Relative;
			return $"{TimeSpan.FromSeconds( time ):mm\\:ss}";
		}
		// With no valid game system both texts are empty.
		return "";
	}

	[Description( "Returns the text to display in the state text." )]
	public virtual string GetStateText()
	{
		var gamesystem = GameSystem.Instance;
        if ( gamesystem.IsValid() )
        {
			return gamesystem.State.ToString();
        }
		return "";
	}

    [Description("Called when the player class is selected. Called at the start of the select class method")]
	public virtual void OnPlayerClassSelect( Inventory inventory )
	{
    }

    [Description( "Called after the player has selected a class. Called at the end of the seleted class menthod" )]
    public virtual void AfterPlayerClassSelect( Inventory inventory )
	{
	}
}
