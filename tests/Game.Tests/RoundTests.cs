using Fortwars;
using Host;
using Sandbox.Events;
using Sandbox.UI;

namespace GameTests;

public class RoundTests
{
	/// <summary>Records the round events dispatched on the scene.</summary>
	private sealed class Seen : Component, IGameEventHandler<OnGameWaiting>, IGameEventHandler<OnBuildMode>, IGameEventHandler<OnFightMode>,
		IGameEventHandler<OnGameEnd>, IGameEventHandler<OnTeamWin>
	{
		public List<string> Events { get; } = new();
		public void OnGameEvent( OnGameWaiting e ) => Events.Add( "waiting" );
		public void OnGameEvent( OnBuildMode e ) => Events.Add( "build" );
		public void OnGameEvent( OnFightMode e ) => Events.Add( "fight" );
		public void OnGameEvent( OnGameEnd e ) => Events.Add( "end" );
		public void OnGameEvent( OnTeamWin e ) => Events.Add( $"win {e.team}" );
	}

	private static Team TeamOf( PlayerController player ) => player.TeamComponent.Team;

	[Fact]
	public void A_fortwars_round_is_built_fought_won_on_ball_time_and_followed_by_the_next()
	{
		var output = World.Fresh();
		World.Map( "fortwars" );
		var seen = new GameObject( "Seen" ).AddComponent<Seen>();
		// Alone, the local player waits; with a second player the round starts, teams are dealt
		// and the building tools given.
		EngineHost.Tick( 6 );
		Assert.Equal( GameSystem.GameState.Waiting, World.System.State );

		var bob = World.Join( "bob" );
		EngineHost.Tick( 6 );
		var mode = Assert.IsType<FortwarsMode>( GameSystem.GetGamemode() );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		Assert.Equal( FortwarsMode.PlayingState.Building, mode.CurrentPlayingState );
		var me = World.Player( Connection.Local );
		Assert.Equal( Team.Red, TeamOf( me ) );
		Assert.Equal( Team.Blue, TeamOf( World.Player( bob ) ) );
		Assert.Contains( me.Inventory.ItemsData, x => x.ResourceName == "propgun" );
		Assert.Single( Game.ActiveScene.GetAll<RollerMine>() );

		// The build phase runs its time, then the fight starts.
		EngineHost.Tick( World.System.BuildTime );
		Assert.Equal( FortwarsMode.PlayingState.Fighting, mode.CurrentPlayingState );
		Assert.Contains( "fight_alarm", output.ToString() );
		// The ball, reset to its spawn as the fight began, moves freely again.
		EngineHost.Tick( 0.2f );
		Assert.True( Game.ActiveScene.GetAll<RollerMine>().Single().Rigidbody.MotionEnabled );

		// A class and a kill streak from this round do not carry into the next.
		me.Inventory.AddClass( ResourceLibrary.Get<PlayerClass>( "classes/juggernaut.class" ) );
		var streak = me.Components.Get<KillStreakTracker>();
		streak.OnKill();

		// Red holds the ball until its time is used up: Red wins, its player gets the win, the
		// voting opens and the ball times are set back.
		World.System.AddBallTime( Team.Red, 200 );
		World.System.AddBallTime( Team.Blue, 50 );
		EngineHost.Tick( 0.1f );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		World.System.AddBallTime( Team.Red, 100 );
		EngineHost.Tick( 0.1f );
		Assert.Equal( GameSystem.GameState.Ending, World.System.State );
		Assert.Equal( World.System.InitRedTimeHeld, World.System.RedTimeHeld );
		Assert.Single( Game.ActiveScene.GetAll<MapVoting>() );
		Assert.Contains( "win_music", output.ToString() );
		var wins = Sandbox.Services.Leaderboards.GetFromStat( "OG-wins" );
		wins.Refresh();
		Assert.Equal( 1, Assert.Single( wins.Entries ).Value );

		// After EndTime the round is over and the next one waits for players with a fresh mode.
		EngineHost.Tick( World.System.EndTime );
		Assert.Equal( GameSystem.GameState.Waiting, World.System.State );
		Assert.NotSame( mode, GameSystem.GetGamemode() );
		Assert.Empty( Game.ActiveScene.GetAll<MapVoting>() );
		Assert.All( Game.ActiveScene.GetAll<PlayerController>(), x => Assert.Equal( Team.None, TeamOf( x ) ) );
		Assert.Equal( ["waiting", "build", "fight", "win Red", "end", "waiting"], seen.Events );
		Assert.Equal( (0, 0), (streak.CurrentStreak, streak.HighestStreak) );
		Assert.Null( me.Inventory.SelectedClass );
		Assert.Null( me.Ability );
		Assert.Equal( (100, 100), (me.HealthComponent.Health, me.HealthComponent.MaxHealth) );
		Assert.Equal( (300f, 450f, 350f), (me.WalkSpeed, me.RunSpeed, me.JumpForce) );
		Assert.Contains( "Game state: Ended", output.ToString() );
	}

	[Fact]
	public void A_round_starts_from_the_main_menu_picks_and_a_dedicated_server_loads_the_override_map_or_main()
	{
		World.Fresh();
		var scene = EngineHost.LoadScene( GameSetup.MenuScene );
		foreach ( var text in new[] { "Start Server", "Team Deathmatch", "quad", "START SERVER" } )
			Assert.True( UiHost.Click( scene, text ), text );
		World.Join( "bob" );
		EngineHost.Tick( 6 );
		Assert.IsType<TDM>( GameSystem.GetGamemode() );
		Assert.Contains( scene.GetAll<TeamSpawnPoint>(), x => x.Team == Team.Yellow );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );

		// A dedicated server has no menu: it loads the map fw.dedi.mapoverride names, an unknown one lists the maps and loads main.
		Sandbox.Application.IsDedicatedServer = true;
		try
		{
			foreach ( var (name, map) in new[] { ("quad", "quad"), ("nowhere", "main") } )
			{
				var output = World.Fresh();
				HostConsole.Execute( $"fw.dedi.mapoverride {name}" );
				EngineHost.LoadScene( GameSetup.StartupScene );
				Assert.Equal( $"maps/data/{map}.mapinfo", GameSystemManager.GetMapInfo()?.ResourcePath );
				Assert.Equal( map == "quad", Game.ActiveScene.GetAll<TeamSpawnPoint>().Any( x => x.Team == Team.Yellow ) );
				Assert.Equal( map == "main", output.ToString().Contains( "[warning] Valid Map: maps/data/quad.mapinfo" ) );
			}
		}
		finally { Sandbox.Application.IsDedicatedServer = false; }
	}
}
