/*
 * Runs a wave-based zombie survival match as a state machine driven by the host. OnPlaying enters
 * Preparing at wave 0, and each OnPlayingUpdate then checks players, spawns zombies and counts
 * them while Fighting. It also calls Timer, which moves Preparing to Fighting, RoundEnd back to
 * Preparing, and ends the game when a Fighting phase runs out of time. Each assignment to
 * CurrentSurvivalState runs the matching phase hook and restarts the NextState countdown, so every
 * transition goes through that setter. Spawned zombies in _activeZombies, together with the count
 * still to spawn, decide when a wave is cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sandbox;

namespace Fortwars;

/// <summary>
/// Survival gamemode where players fight waves of procedurally spawned zombies
/// </summary>
public sealed partial class ZombieSurvival : Gamemode
{
	/// <summary>
	/// Stays None until OnPlaying starts the first preparation.
	/// </summary>
	private SurvivalState _currentSurvivalState = SurvivalState.None;

	[Sync( SyncFlags.FromHost | SyncFlags.Query ), Property] public SurvivalState CurrentSurvivalState
	{
		get => _currentSurvivalState;
		set
		{
			// An equal value returns early, so reassigning the current phase neither reruns its
			// hook nor resets the timer.
			if ( _currentSurvivalState == value )
				return;

			// The value is stored before the GameSystem check, so without a valid GameSystem the
			// state changes with no hook and no new NextState.
			_currentSurvivalState = value;
			if ( !GameSystem.GetGameSystem().IsValid() )
				return;
			switch ( value )
			{
				case SurvivalState.Preparing:
					OnPreparationPhase();
					NextState = PrepTime;
					break;
				case SurvivalState.Fighting:
					OnWaveStart();
					NextState = WaveTime;
					break;
				// RoundEnd lasts a fixed 5 seconds before Timer sends it back to Preparing.
				case SurvivalState.RoundEnd:
					OnRoundEnd();
					NextState = 5f;
					break;
			}
		}
	}
	[Property] public float PrepTime { get; set; } = 30f;
	[Property] public float WaveTime { get; set; } = 110f;
	[Property] public float WaveTimeIncrement { get; set; } = 10f;
	[Property] public int BaseZombieCount { get; set; } = 5;
	[Property] public float ZombieScaling { get; set; } = 1.5f;

	[Property] public GameObject ZombiePrefab { get; set; }
	[Property] public float ZombieSpawnInterval { get; set; } = 2f;

	/// <summary>
	/// Holds the zombies cloned this wave. CheckWaveComplete prunes destroyed entries, so kills
	/// show up as a shrinking count.
	/// </summary>
	private List<GameObject> _activeZombies = new();

	private TimeSince _lastZombieSpawn;
	/// <summary>
	/// Holds the zombies of this wave not yet spawned. UpdateZombieSpawning decrements it only when
	/// a clone is actually added.
	/// </summary>
	private int _zombiesToSpawn;

	[Property, Sync( SyncFlags.FromHost ), DefaultValue( 0 )] public int CurrentWave { get; set; }
	[Property, Sync( SyncFlags.FromHost ), DefaultValue( 0 )] public int ZombiesRemaining { get; set; }

	public override bool UseTeams()
	{
		return false;
	}

	public override bool FriendlyFireEnabled()
	{
		return true;
	}

	public override bool AllowSpawnPointSelection()
	{
		return false;
	}

	public override bool UseTeamSpawnPoints()
	{
		return false;
	}

	public override string GetTimerText()
	{
		// Formats the remaining countdown as minutes and seconds; the backslash escapes the colon
		// in the custom TimeSpan format.
		var timeSpan = TimeSpan.FromSeconds( NextState.Relative );
		return $"{timeSpan:mm\\:ss}";
	}

	public override string GetStateText()
	{
		if ( CurrentState == GameSystem.GameState.Ending || CurrentState == GameSystem.GameState.Ended )
		{
			return base.GetStateText();
		}
		switch ( CurrentSurvivalState )
		{
			case SurvivalState.Preparing:
				// CurrentWave is only incremented when Preparing turns into Fighting, so during
				// preparation the upcoming wave is the stored number plus one.
				return $"Prepare for Wave {CurrentWave + 1}";
			case SurvivalState.Fighting:
				return $"Wave {CurrentWave} - Zombies: {ZombiesRemaining}";
			case SurvivalState.RoundEnd:
				return "Wave Complete!";
			default:
				return base.GetStateText();
		}
	}

	protected override void OnStart()
	{
		base.OnStart();
		// Runs on every peer, before the host check. ToList snapshots the walls so that destroying
		// them doesn't change the sequence being enumerated.
		foreach (var wall in Scene.GetAll<WallComponent>().ToList())
		{
			wall.GameObject.Destroy();
		}

		if ( !IsHost )
			return;

		var gameSystem = GameSystem.GetGameSystem();
		if ( gameSystem.IsValid() )
		{
			gameSystem.CustomPropLimit = 10;
		}
	}

	public override void OnPlaying()
	{
		if ( !IsHost )
			return;
		
		// Initialize first preparation phase
		CurrentWave = 0;
		CurrentSurvivalState = SurvivalState.Preparing;
	}

	public override void OnPlayingUpdate()
	{
		base.OnPlayingUpdate();

		var gameSystem = GameSystem.GetGameSystem();
		if ( !IsHost || !gameSystem.IsValid() )
			return;

		switch ( CurrentSurvivalState )
		{
			case SurvivalState.Preparing:
				gameSystem.CheckForPlayers();
				break;
			case SurvivalState.Fighting:
				gameSystem.CheckForPlayers();
				UpdateZombieSpawning();
				CheckWaveComplete();
				break;
		}

		// Timer runs after the per-phase work, so a wave cleared in this update reaches RoundEnd,
		// and gets a fresh 5-second NextState, before the time limit is checked.
		Timer();
	}

	private void Timer()
	{
		// Acts once NextState reads as elapsed. Each transition below resets NextState through the
		// state setter, so each phase fires here once.
		if ( !IsHost || !NextState )
			return;

		switch ( CurrentSurvivalState )
		{
			case SurvivalState.Preparing:
				// Incremented before the state change so that OnWaveStart sizes and announces the
				// new wave.
				CurrentWave++;
				CurrentSurvivalState = SurvivalState.Fighting;
				break;
			case SurvivalState.Fighting:
				// A Fighting phase that reaches its limit ends the whole match, not just the wave.
				OnWaveFailed();
				break;
			case SurvivalState.RoundEnd:
				CurrentSurvivalState = SurvivalState.Preparing;
				break;
		}
	}

	private void CheckWaveComplete()
	{
		_activeZombies.RemoveAll( z => !z.IsValid() );
		// Counts living and queued zombies together: 3 alive and 2 queued shows 5. The wave
		// completes only when both reach zero.
		ZombiesRemaining = _activeZombies.Count + _zombiesToSpawn;

		if ( ZombiesRemaining <= 0 && _zombiesToSpawn <= 0 )
		{
			CurrentSurvivalState = SurvivalState.RoundEnd;
		}
	}

	private void OnPreparationPhase()
	{
		if ( !IsHost )
			return;

		// Before each wave, every health component is restored and every inventory is reset to the
		// building tools.
		Scene.GetAll<HealthComponent>()?.ToList().ForEach( x => x.ResetHealth() );
		Scene.GetAll<Inventory>()?.ToList().ForEach( x =>
		{
			x.ClearAll();
				
			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "propgun2" ) );
			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "physgun" ) );
			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "gravgun" ) );
			
			// Class selection opens here only before wave 1, while CurrentWave is still 0.
			if ( CurrentWave == 0 )
			{
				x.OpenClassSelect(); // Open class select on first prep phase
			}
		} );
		
		PopupHolder.BroadcastPopup( $"Wave {CurrentWave + 1} starts soon! Prepare your defenses!" );
	}

	private void OnWaveStart()
	{
		if ( !IsHost )
			return;

		// With defaults, wave 1 gives 5, wave 2 gives (int)7.5 = 7, and wave 3 gives (int)11.25 =
		// 11.
		int zombieCount = (int)(BaseZombieCount * Math.Pow( ZombieScaling, CurrentWave - 1 ));
		_zombiesToSpawn = zombieCount;
		// Resetting the timer makes the first zombie appear one ZombieSpawnInterval into the wave.
		_lastZombieSpawn = 0;
		_activeZombies.Clear();

		// WaveTime itself grows, so the limit is cumulative: with defaults wave 1 gets 120s, wave
		// 2 gets 130s. The state setter assigns the same WaveTime to NextState again after this
		// call returns.
		WaveTime += WaveTimeIncrement;
		NextState = WaveTime;
		
		Scene.GetAll<Inventory>()?.ToList().ForEach( x =>
		{
			x.ClearAll();
			
			// Players with no chosen class fight with only the gravgun and propgun2.
			if (x.SelectedClass is not null)
				x.AddItem( x.SelectedClass.WeaponData );

			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "gravgun" ) );
			x.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( w => w.ResourceName == "propgun2" ) );
		} );
		
		PopupHolder.BroadcastPopup( $"Wave {CurrentWave} has begun! {zombieCount} zombies incoming!" );
	}

	private void OnRoundEnd()
	{
		if ( !IsHost )
			return;

		// Destroy all zombies
		foreach ( var zombie in _activeZombies.Where(z => z.IsValid()) )
		{
			zombie.Destroy();
		}
		_activeZombies.Clear();
		
		PopupHolder.BroadcastPopup( $"Wave {CurrentWave} complete! Next wave incoming..." );
		
		foreach (var player in Scene.GetAll<PlayerController>()){
			// Each completed wave adds the current wave number to this stat for every player in
			// the scene, alive or not.
			player.IncrementStat("most_waves_survived", CurrentWave);
		}
	}

	private void OnWaveFailed()
	{
		if ( !IsHost )
			return;
		
		var gameSystem = GameSystem.GetGameSystem();
		if ( !gameSystem.IsValid() )
			return;
		
		// Destroy all zombies
		foreach ( var zombie in _activeZombies.Where(z => z.IsValid()) )
		{
			zombie.Destroy();
		}
		_activeZombies.Clear();
		
		PopupHolder.BroadcastPopup( $"Time's up! You survived {CurrentWave} waves!", 10 );
		// Moving the GameSystem to Ending is what ends the match here.
		gameSystem.State = GameSystem.GameState.Ending;
	}

	private void UpdateZombieSpawning()
	{
		// One zombie per interval until the wave's count is out; a spawn that fails (no prefab,
		// no living player, no spot) is retried at the next interval.
		if ( _zombiesToSpawn <= 0 || _lastZombieSpawn < ZombieSpawnInterval )
			return;

		_lastZombieSpawn = 0;
		var before = _activeZombies.Count;
		SpawnZombie();
		// SpawnZombie returns nothing, so a grown list is the only sign that it succeeded.
		if ( _activeZombies.Count > before )
			_zombiesToSpawn--;
	}

	private void SpawnZombie()
	{
		if ( !ZombiePrefab.IsValid() )
			return;

		// Only players whose HealthComponent is above zero count; a player without one is excluded
		// because the lifted comparison is false.
		var alivePlayers = Scene.GetAll<PlayerController>()?.Where(p => p.IsValid() && p.Components.Get<HealthComponent>()?.Health > 0).ToList();
		if ( alivePlayers.Count == 0 )
			return;

		// Procedural placement near a living player is tried first, and team spawn points only
		// when that yields null.
		Vector3? spawnPoint = TryProceduralSpawn( alivePlayers ) ?? TryTeamSpawnFallback();
		if ( !spawnPoint.HasValue )
			return;
		
		// Cloned 10 units above the found point and network-spawned with the host as owner.
		var zombie = ZombiePrefab.Clone( new Transform( spawnPoint.Value + Vector3.Up * 10f ) );
		zombie.NetworkSpawn( Connection.Host );
		_activeZombies.Add( zombie );
	}

	private Vector3? TryProceduralSpawn( List<PlayerController> alivePlayers )
	{
		// Picks one living player at random and traces up to 5000 units straight down, ignoring
		// players and props, to find the ground under them.
		var targetPlayer = Game.Random.FromList( alivePlayers );
		var ground = Scene.Trace
		                  .Ray( targetPlayer.WorldPosition, targetPlayer.WorldPosition + Vector3.Down * 5000f )
		                  .WithoutTags( "player", "fwprop" )
		                  .Run();
		if ( !ground.Hit )
			return null;
		var center = ground.HitPosition;
		
		// find a navmesh spot
		for ( int i = 0; i < 20; i++ )
		{
			// Takes up to 20 navmesh samples within a random 500 to 1000 radius. A sample is
			// accepted only if a ray between the two points, both raised 64 units, hits nothing.
			var radius = Game.Random.Float( 500f, 1000f );
			var nav = Scene.NavMesh.GetRandomPoint( center, radius );
			if ( !nav.HasValue )
				continue;

			// make sure spot is visible from ground logic (roughly)
			var lineOfSight = Scene.Trace
			                       .Ray( center + Vector3.Up * 64f, nav.Value + Vector3.Up * 64f )
			                       .WithoutTags( "player", "fwprop" )
			                       .Run();
			if ( !lineOfSight.Hit )
				return nav.Value;
		}
		// Null after all 20 samples fail, which sends SpawnZombie to the team spawn fallback.
		return null;
	}

	private Vector3? TryTeamSpawnFallback()
	{
		// Prefers spawn points tagged deathmatch, then any team spawn point. The chosen one is
		// dropped onto ground found between 100 above and 500 below, or used as is if the trace
		// misses.
		var spawns = Scene.GetAll<TeamSpawnPoint>()
		                  .Where( x => x.Tags.Has( "deathmatch" ) )
		                  .ToList();

		if ( spawns.Count == 0 )
			spawns = Scene.GetAll<TeamSpawnPoint>().ToList();

		if ( spawns.Count == 0 )
			return null;

		var pos = Game.Random.FromList( spawns ).WorldPosition;
		var ground = Scene.Trace
		                  .Ray( pos + Vector3.Up * 100f, pos + Vector3.Down * 500f )
		                  .WithoutTags( "player", "fwprop" )
		                  .Run();

		return ground.Hit ? ground.HitPosition : pos;
	}

	public override void OnPlayerSpawn( GameObject gameObject )
	{
		// Loadouts are only handed out during play; in Waiting, Ending and Ended only the base
		// spawn runs.
		if ( CurrentState != GameSystem.GameState.Waiting && CurrentState != GameSystem.GameState.Ended &&
		     CurrentState != GameSystem.GameState.Ending )
		{
			if ( !gameObject.Components.TryGet<PlayerController>( out var pc ) )
				return;

			var inv = pc.Inventory;
			if ( !inv.IsValid() )
				return;

			// Matches the phase loadouts for players who spawn mid-phase. Unlike the wave-start
			// loadout, a Fighting spawn also gets the physgun, and in RoundEnd the inventory is
			// left untouched.
			if ( CurrentSurvivalState == SurvivalState.Preparing )
			{
				inv.ClearAll();
				
				inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "propgun2" ) );
				inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "physgun" ) );
				inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "gravgun" ) );
				inv.OpenClassSelect();
			}
			else if ( CurrentSurvivalState == SurvivalState.Fighting )
			{
				inv.ClearAll();
				
				if ( inv.SelectedClass is not null )
					inv.AddItem( inv.SelectedClass.WeaponData );
				
				inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(x => x.ResourceName == "gravgun"));
				inv.AddItem(ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "propgun2"));
				inv.AddItem(ResourceLibrary.GetAll<WeaponData>().FirstOrDefault(w => w.ResourceName == "physgun"));
			}
		}

		// The base spawn runs in every case, after any loadout.
		base.OnPlayerSpawn( gameObject );
	}
	
	public override void OnEnding()
	{
		if ( IsHost )
		{
			// Only players alive when the game ends get the win stat.
			foreach ( var player in Scene.GetAll<PlayerController>()
			                             ?.Where( x => x.IsValid() && x.Components.Get<HealthComponent>()?.Health > 0 )
			                             .ToList() )
			{
				player.IncrementWinStat();
			}
			PopupHolder.BroadcastPopup( $"Game Over! Final Wave: {CurrentWave}" ,20);
		}

		base.OnEnding();
	}

	public enum SurvivalState
	{
		/// <summary>
		/// The setter has no case for this value, so it triggers no hook.
		/// </summary>
		None,
		Preparing,
		Fighting,
		RoundEnd
	}
}
