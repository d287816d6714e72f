using Sandbox;
using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Manages kill streaks for a player:
/// - Tracks the current streak (kills without dying)
/// - Triggers announcer voicelines based on streak thresholds
/// - Resets streak when the player dies
/// </summary>
public sealed class KillStreakTracker : Component, IGameEventHandler<PlayerDeath>
{
	// Kill streak thresholds and their names
	private readonly (int threshold, string name)[] killStreaks = {
		(2, "Double kill!"),
		(3, "Triple kill!"),
		(4, "Quadra kill!"),
		(5, "Penta kill!"),
		(6, "Killing spree!"),
		(7, "Rampage!"),
		(8, "Dominating!"),
		(9, "Unstoppable!"),
		(10, "Godlike!")
	};

	// Current streak count - automatically synced across network
	[Property][Sync] public int CurrentStreak { get; set; } = 0;

	// Highest streak achieved - synced across network
	[Property][Sync] public int HighestStreak { get; set; } = 0;

	// Sounds for different kill streaks
	[Property][Category("Kill Streak Sounds")] public SoundEvent DoubleKillSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent TripleKillSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent QuadraKillSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent PentaKillSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent KillingSpreeSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent RampageSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent DominatingSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent UnstoppableSound { get; set; }
	[Property][Category("Kill Streak Sounds")] public SoundEvent GodlikeSound { get; set; }

	// Reference to player controller for accessing name and other data
	private PlayerController playerController;

	protected override void OnAwake()
	{
		// Get the player controller component on awake
		playerController = Components.Get<PlayerController>();
	}
	/// <summary>
	/// Call when the player gets a kill
	/// </summary>
	public void OnKill()
	{
		// Only process on the server/owner
		if ( IsProxy ) return;

		// Increment kill streak
		CurrentStreak++;

		// Update highest streak if needed
		if ( CurrentStreak > HighestStreak )
		{
			HighestStreak = CurrentStreak;
		}

		// Check if we've reached a threshold that should trigger an announcement
		CheckKillStreak();
	}

	private void CheckKillStreak()
	{
		// Check each threshold to see if we've just reached it
		foreach ( var (threshold, name) in killStreaks )
		{
			// Exact match, so each announcement fires once as the streak passes that count; past
			// 10 nothing more is announced.
			if ( CurrentStreak == threshold )
			{
				// Get the appropriate sound for this kill streak
				var announceSound = GetKillStreakSound( threshold );

				// The name is read from the network owner on the calling side and passed in, so
				// every client logs the same display name.
				BroadcastKillStreakAnnouncement( name, playerController.Network.Owner.DisplayName, announceSound, CurrentStreak );
				break;
			}
		}
	}

	private SoundEvent GetKillStreakSound( int threshold )
	{
		// Keep these cases in step with the killStreaks table, or an announcement plays without a
		// sound.
		return threshold switch
		{
			2 => DoubleKillSound,
			3 => TripleKillSound,
			4 => QuadraKillSound,
			5 => PentaKillSound,
			6 => KillingSpreeSound,
			7 => RampageSound,
			8 => DominatingSound,
			9 => UnstoppableSound,
			10 => GodlikeSound,
			_ => null
		};
	}

	[Description( "Reset the kill streak when player dies" )]
	void IGameEventHandler<PlayerDeath>.OnGameEvent( PlayerDeath eventArgs )
	{
		// Every tracker in the scene gets each death event, so ignore deaths of other players.
		if ( eventArgs.Player != playerController ) return;

		// Only process on the server/owner
		if ( IsProxy ) return;

		// Reset current streak when player dies
		CurrentStreak = 0;

		// Note: We don't reset HighestStreak, as that's a persistent record
	}

	[Rpc.Broadcast]
	private void BroadcastKillStreakAnnouncement( string streakName, string playerName, SoundEvent soundEvent, int streak )
	{
		// Sound properties may be left unassigned in the editor, and the switch returns null for
		// counts without a sound.
		if ( soundEvent != null )
		{
			Sound.Play( soundEvent );
		}

		// This runs on every client; the streak count and name reach all clients with the call
		// itself, so a client whose synced CurrentStreak lags still sends the announced count.
		Scene.Dispatch( new KillStreakEvent(playerController, streak, streakName) );

		// Log for debugging
		Log.Info( $"{playerName} is on a {streakName}" );
	}

	/// <summary>
	/// Get a description of the current streak status
	/// </summary>
	[Description( "Get a description of the current streak status" )]
	public string GetStreakStatus()
	{
		if ( CurrentStreak == 0 )
			return "No active streak";

		// Find the highest currently achieved streak
		var streakName = "";
		foreach ( var (threshold, name) in killStreaks )
		{
			// The table is in ascending order, so the last match wins; for example, 7 kills yields
			// "Rampage!" and 12 yields "Godlike!".
			if ( CurrentStreak >= threshold )
			{
				streakName = name;
			}
		}

		// If no named streak is achieved yet, just show the number
		if ( string.IsNullOrEmpty( streakName ) )
		{
			// Reached only at a streak of 1, since every count of 2 or more matches a table entry.
			return $"{CurrentStreak} kill streak";
		}

		return $"{CurrentStreak} kills - {streakName}";
	}

	/// <summary>
	/// Reset all streak data (for new round/match)
	/// </summary>
	[Rpc.Owner( NetFlags.Reliable )]
	[Description( "Reset all streak data (for new round/match)" )]
	public void ResetAllStreaks()
	{
		// Runs on the owner, which can write the synced properties that remote callers cannot.
		CurrentStreak = 0;
		HighestStreak = 0;
	}
}


public record KillStreakEvent(
	PlayerController Player,
	int StreakCount,
	string StreakName ) : IGameEvent;
