namespace Fortwars;

/// <summary>
/// Lives on the core object. The host drives the round (Waiting, Playing, Ending, Ended) through
/// the current gamemode's hooks, spawns a player per joining connection and keeps the team lists,
/// the ball times, the votes and the prop counts.
/// </summary>
public sealed class GameSystem : Component, Component.INetworkListener
{
	public enum GameState { Initializing, Waiting, Playing, Ending, Ended }

	public static GameSystem Instance => Game.ActiveScene?.GetAll<GameSystem>().FirstOrDefault();
	public static GameSystem GetGameSystem() => Instance;
	public static Gamemode GetGamemode() => Instance?.CurrentGamemode;

	/// <summary>
	/// When set, the end-of-round gamemode vote is neither shown nor applied.
	/// </summary>
	public static bool IsGamemodeOverridden { get; set; }

	[Property] public GameObject PlayerPrefab { get; set; }
	[Property] public GameObject BallPrefab { get; set; }
	[Property] public SoundEvent FightAlarmSound { get; set; }
	[Property] public SoundEvent WinMusicSound { get; set; }

	[Sync( SyncFlags.FromHost )] public Gamemode CurrentGamemode { get; set; }

	private GameState _state;
	/// <summary>
	/// Setting a new state runs its entry hooks on the host, whoever sets it.
	/// </summary>
	[Sync( SyncFlags.FromHost )] public GameState State
	{
		get => _state;
		set
		{
			if ( _state == value ) return;
			_state = value;
			OnStateEntered();
		}
	}

	[Sync( SyncFlags.FromHost )] public TimeUntil NextState { get; set; }

	[Property] public float BuildTime { get; set; } = 300f;
	[Property] public float FightTime { get; set; } = 600f;
	[Property] public float BuildOvertime { get; set; } = 120f;
	[Property] public float EndTime { get; set; } = 20f;
	[Sync( SyncFlags.FromHost )] public int Overtimes { get; set; }

	/// <summary>
	/// Ball time: while a team holds the ball its time runs down from the initial value; the first
	/// team to reach zero wins.
	/// </summary>
	[Property] public float InitRedTimeHeld { get; set; } = 300f;
	[Property] public float InitBlueTimeHeld { get; set; } = 300f;
	[Property] public float InitYellowTimeHeld { get; set; } = 300f;
	[Property] public float InitGreenTimeHeld { get; set; } = 300f;
	[Sync( SyncFlags.FromHost )] public float RedTimeHeld { get; set; } = 300f;
	[Sync( SyncFlags.FromHost )] public float BlueTimeHeld { get; set; } = 300f;
	[Sync( SyncFlags.FromHost )] public float YellowTimeHeld { get; set; } = 300f;
	[Sync( SyncFlags.FromHost )] public float GreenTimeHeld { get; set; } = 300f;

	[Property] public List<string> BuildModePopups { get; set; } = new() { "Build your fort!", "Build mode: fortify your base before the fight." };
	[Property] public List<string> FightModePopups { get; set; } = new() { "Fight! Grab the ball!", "Fight mode: hold the ball to win." };

	[Property, Sync( SyncFlags.FromHost )] public int TeamPropLimit { get; set; } = 80;
	[Property, Sync( SyncFlags.FromHost )] public int CustomPropLimit { get; set; } = 20;
	[Sync( SyncFlags.FromHost )] public bool ClassicModels { get; set; } = true;

	[Sync( SyncFlags.FromHost )] public bool AllowMapVotingSync { get; set; } = true;
	[Sync( SyncFlags.FromHost )] public bool AllowGamemodeVotingSync { get; set; } = true;
	public List<MapInfo> MainMaps { get; set; } = new();
	/// <summary>
	/// Votes per map, in the order of MainMaps.
	/// </summary>
	public List<int> Votes { get; set; } = new();
	public Dictionary<GamemodeResource, int> GamemodeVotes { get; set; } = new();

	public bool FourTeams => GameSystemManager.GetMapInfo()?.FourTeams ?? false;
	public IEnumerable<Team> PlayingTeams => FourTeams ? [Team.Red, Team.Blue, Team.Yellow, Team.Green] : [Team.Red, Team.Blue];

	public IEnumerable<GameObject> NoneTeam => GetTeamPlayers( Team.None ).Select( x => x.GameObject );
	public IEnumerable<GameObject> RedTeam => GetTeamPlayers( Team.Red ).Select( x => x.GameObject );
	public IEnumerable<GameObject> BlueTeam => GetTeamPlayers( Team.Blue ).Select( x => x.GameObject );
	public IEnumerable<GameObject> YellowTeam => GetTeamPlayers( Team.Yellow ).Select( x => x.GameObject );
	public IEnumerable<GameObject> GreenTeam => GetTeamPlayers( Team.Green ).Select( x => x.GameObject );

	public IEnumerable<PlayerController> GetTeamPlayers( Team team ) =>
		Scene.GetAll<PlayerController>().Where( x => (x.TeamComponent?.Team ?? Team.None) == team );

	protected override void OnStart()
	{
		MainMaps = ResourceLibrary.GetAll<MapInfo>().ToList();
		ResetVotes();
		SpawnGamemode();
	}

	/// <summary>
	/// Clones the chosen gamemode's prefab under the core (host only), unless one is running.
	/// </summary>
	private void SpawnGamemode()
	{
		if ( !Networking.IsHost || CurrentGamemode.IsValid() ) return;

		var prefab = GameSystemManager.Current?.CurrentGamemodeResource?.GamemodePrefab;
		if ( prefab is null ) return;

		var go = prefab.Clone( WorldTransform, GameObject, true, null );
		go.NetworkSpawn();
		CurrentGamemode = go.Components.Get<Gamemode>( FindMode.EverythingInSelfAndDescendants );
	}

	void Component.INetworkListener.OnActive( Connection channel )
	{
		if ( channel.CheckBanStatus() ) return;

		SpawnGamemode();

		// A later additive map load reports every connection again; they keep their player.
		if ( PlayerPrefab is null || Scene.GetAll<PlayerController>().Any( x => x.Owner == channel ) ) return;

		var spawn = Game.Random.FromList( Scene.GetAll<TeamSpawnPoint>().ToList() );
		var player = PlayerPrefab.Clone( spawn?.WorldTransform ?? WorldTransform );
		player.NetworkSpawn( channel );

		Scene.Dispatch( new OnPlayerJoin() );
		CurrentGamemode?.OnPlayerSpawn( player );
	}

	protected override void OnUpdate()
	{
		var mode = CurrentGamemode;
		if ( !Networking.IsHost || !mode.IsValid() ) return;

		switch ( State )
		{
			case GameState.Initializing:
				State = GameState.Waiting;
				break;
			case GameState.Waiting:
				mode.OnWaitingUpdate();
				if ( NextState && Scene.GetAll<PlayerController>().Count() >= mode.PlayersToStart && mode.CanSwitchToNextState( State ) )
					State = GameState.Playing;
				break;
			case GameState.Playing:
				mode.OnPlayingUpdate();
				// The mode alone decides when a round ends; its phases use NextState themselves.
				if ( State == GameState.Playing && mode.CanSwitchToNextState( State ) )
					State = GameState.Ending;
				break;
			case GameState.Ending:
				if ( NextState && mode.CanSwitchToNextState( State ) )
					State = GameState.Ended;
				break;
			case GameState.Ended:
				mode.OnEndedUpdate();
				if ( State == GameState.Ended && NextState && mode.CanSwitchToNextState( State ) )
					State = GameState.Waiting;
				break;
		}
	}

	private void OnStateEntered()
	{
		var mode = CurrentGamemode;
		if ( !Networking.IsHost || !mode.IsValid() ) return;

		Log.Info( $"Game state: {State}" );
		switch ( State )
		{
			case GameState.Waiting:
				NextState = mode.WaitingTime;
				Scene.Dispatch( new OnGameWaiting() );
				mode.OnWaiting();
				break;
			case GameState.Playing:
				if ( mode is FortwarsMode && !Scene.GetAll<RollerMine>().Any() )
					RespawnBall( false );
				mode.OnPlaying();
				break;
			case GameState.Ending:
				mode.OnEnding();
				Scene.Dispatch( new OnGameEnd() );
				break;
			case GameState.Ended:
				mode.OnEnded();
				StartNextRound();
				break;
		}
	}

	/// <summary>
	/// Applies the winning votes: the gamemode is cloned again for the next round (the voted one,
	/// or the same one afresh) and the voted map is loaded when it differs from the current one.
	/// </summary>
	private void StartNextRound()
	{
		var manager = GameSystemManager.Current;
		var map = MainMaps.Zip( Votes ).Where( x => x.Second > 0 ).OrderByDescending( x => x.Second ).Select( x => x.First ).FirstOrDefault();
		var gamemode = GamemodeVotes.Where( x => x.Value > 0 ).OrderByDescending( x => x.Value ).Select( x => x.Key ).FirstOrDefault();

		CloseMapVoting();
		ResetVotes();

		if ( gamemode is not null && !IsGamemodeOverridden ) manager?.SetGamemode( gamemode );
		CurrentGamemode.GameObject.Destroy();
		CurrentGamemode = null;
		SpawnGamemode();

		if ( map is not null && map != GameSystemManager.GetMapInfo() ) manager?.LoadMap( map );
	}

	private void ResetVotes()
	{
		Votes = MainMaps.Select( x => 0 ).ToList();
		GamemodeVotes = new();
	}

	public string GetStateText() => CurrentGamemode.IsValid() ? CurrentGamemode.GetStateText() : State.ToString();

	public string GetTime() => CurrentGamemode.IsValid() ? CurrentGamemode.GetTimerText() : "";

	/// <summary>
	/// Puts every player who is not on one of this map's teams on the smallest team.
	/// </summary>
	public void SetTeams()
	{
		foreach ( var player in Scene.GetAll<PlayerController>().Where( x => x.TeamComponent.IsValid() && !PlayingTeams.Contains( x.TeamComponent.Team ) ).ToList() )
			player.TeamComponent.SetTeam( GetBalancedTeamForNewPlayer() );
	}

	/// <summary>
	/// Moves players from the largest team to the smallest until no two teams differ by more than one.
	/// </summary>
	public void BalanceTeams()
	{
		while ( true )
		{
			var teams = PlayingTeams.OrderBy( x => GetTeamPlayers( x ).Count() ).ToList();
			var largest = GetTeamPlayers( teams.Last() ).ToList();
			if ( largest.Count - GetTeamPlayers( teams.First() ).Count() <= 1 ) return;

			largest.Last().TeamComponent.SetTeam( teams.First() );
		}
	}

	/// <summary>
	/// The smallest team, not counting players who are respawning: they are the ones coming in.
	/// </summary>
	public Team GetBalancedTeamForNewPlayer() => PlayingTeams.OrderBy( x => GetTeamPlayers( x ).Count( p => !p.IsRespawning ) ).First();

	/// <summary>
	/// Goes back to Waiting when fewer players remain than the mode needs to start.
	/// </summary>
	public void CheckForPlayers()
	{
		if ( CurrentGamemode.IsValid() && Scene.GetAll<PlayerController>().Count() < CurrentGamemode.PlayersToStart )
			State = GameState.Waiting;
	}

	public float GetTimeHeld( Team team ) => team switch
	{
		Team.Red => RedTimeHeld,
		Team.Blue => BlueTimeHeld,
		Team.Yellow => YellowTimeHeld,
		Team.Green => GreenTimeHeld,
		_ => float.MaxValue
	};

	/// <summary>
	/// Called every frame the ball is held; only time during a round counts.
	/// </summary>
	[Rpc.Host]
	public void AddBallTime( Team team, float seconds )
	{
		if ( State != GameState.Playing ) return;

		if ( team == Team.Red ) RedTimeHeld -= seconds;
		else if ( team == Team.Blue ) BlueTimeHeld -= seconds;
		else if ( team == Team.Yellow ) YellowTimeHeld -= seconds;
		else if ( team == Team.Green ) GreenTimeHeld -= seconds;
	}

	public void CheckForWinningTeam()
	{
		if ( PlayingTeams.Any( x => GetTimeHeld( x ) <= 0 ) )
			State = GameState.Ending;
	}

	/// <summary>
	/// The team with the least ball time left, or null when no team is ahead.
	/// </summary>
	public Team? GetWinningTeam()
	{
		var teams = PlayingTeams.OrderBy( GetTimeHeld ).ToList();
		return GetTimeHeld( teams[0] ) < GetTimeHeld( teams[1] ) ? teams[0] : null;
	}

	public void OnTeamWon( Team? team )
	{
		if ( team.HasValue ) Scene.Dispatch( new OnTeamWin( team.Value ) );
	}

	/// <summary>
	/// Spawns a new ball at the ball spawner. With resetExisting, balls already in play are moved
	/// back to the spawner instead, and a new one is spawned only when there is none.
	/// </summary>
	public void RespawnBall( bool resetExisting )
	{
		if ( !Networking.IsHost || BallPrefab is null ) return;

		var balls = Scene.GetAll<RollerMine>().ToList();
		if ( resetExisting && balls.Count > 0 )
		{
			balls.ForEach( x => x.ResetPosition() );
			return;
		}

		var spawner = Scene.GetAll<Ballspawner>().FirstOrDefault();
		BallPrefab.Clone( spawner.IsValid() ? spawner.WorldTransform : WorldTransform ).NetworkSpawn();
	}

	[Rpc.Broadcast]
	public void BroadcastFightAlarm()
	{
		if ( FightAlarmSound is not null ) Sound.Play( FightAlarmSound );
	}

	[Rpc.Broadcast]
	public void BroadcastWinMusic()
	{
		if ( WinMusicSound is not null ) Sound.Play( WinMusicSound );
	}

	public void DeleteSetSpawn()
	{
		foreach ( var player in Scene.GetAll<PlayerController>() )
			if ( player.RespawnPoint.IsValid() ) player.RespawnPoint.Destroy();
	}

	/// <summary>
	/// Respawns every player with their kills and deaths cleared.
	/// </summary>
	public void ResetPlayers()
	{
		foreach ( var player in Scene.GetAll<PlayerController>().ToList() )
		{
			player.Kills = 0;
			player.Deaths = 0;
			player.Components.Get<KillStreakTracker>()?.ResetAllStreaks();
			player.Respawn();
		}
	}

	[Rpc.Broadcast]
	public void DeleteClassSelect()
	{
		foreach ( var panel in Scene.GetAll<PanelComponent>().SelectMany( x => x.Panel.Descendants.OfType<ClassSelect>() ).ToList() )
			panel.Delete();
	}

	/// <summary>
	/// MapVoting.CloseVote looks for the panel on the HUD's object, so it is added there.
	/// </summary>
	[Rpc.Broadcast]
	public void OpenMapVoting()
	{
		var hud = Scene.GetAllComponents<HUD>().FirstOrDefault();
		if ( hud.IsValid() ) hud.GetOrAddComponent<MapVoting>();
	}

	[Rpc.Broadcast]
	private void CloseMapVoting()
	{
		foreach ( var voting in Scene.GetAllComponents<MapVoting>().ToList() )
			voting.Destroy();
	}

	/// <summary>
	/// The previous vote (null on the first vote) is moved to the new map.
	/// </summary>
	[Rpc.Host]
	public void VoteForMap( MapInfo map, MapInfo previous )
	{
		var index = MainMaps.IndexOf( previous );
		if ( index >= 0 ) Votes[index]--;

		index = MainMaps.IndexOf( map );
		if ( index >= 0 ) Votes[index]++;
	}

	[Rpc.Host]
	public void VoteForGamemode( GamemodeResource gamemode, GamemodeResource previous )
	{
		if ( previous is not null && GamemodeVotes.ContainsKey( previous ) ) GamemodeVotes[previous]--;
		if ( gamemode is not null ) GamemodeVotes[gamemode] = GamemodeVotes.GetValueOrDefault( gamemode ) + 1;
	}

	public int GetPlayerPropCount( Connection connection ) =>
		Scene.GetAll<FortwarsProp>().Count( x => x.Tags.Has( "fwprop" ) && x.OwningPlayer.IsValid() && x.OwningPlayer.Owner == connection );

	public int GetTeamPropCount( Team team ) =>
		Scene.GetAll<FortwarsProp>().Count( x => x.Tags.Has( "fwprop" ) && x.OwningTeam == team );
}
