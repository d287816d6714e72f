/*
 * Exercises the game system across whole rounds: team balance on four-team maps, bans at join, map
 * and gamemode votes at round end, ball-time scoring, the fall back to waiting when a player
 * leaves, and prop counts. Round loads a map, joins the named players and ticks six seconds so the
 * round starts; World.System then gives the live game system. Each test starts from World.Fresh,
 * so no state carries over between them.
 */
using Fortwars;

namespace GameTests;

public class GameSystemTests
{
	private static Team TeamOf( PlayerController player ) => player.TeamComponent.Team;

	/// <summary>A map with its players in; the round is playing once two or more are in.</summary>
	private static List<PlayerController> Round( string gamemode, string map, params string[] others )
	{
		World.Map( gamemode, map );
		foreach ( var name in others ) World.Join( name );
		EngineHost.Tick( 6 );
		return Game.ActiveScene.GetAll<PlayerController>().ToList();
	}

	/// <summary>
	/// One player count per playing team, in PlayingTeams order; tests sort it where only the
	/// spread matters.
	/// </summary>
	private static int[] TeamSizes() =>
		World.System.PlayingTeams.Select( x => World.System.GetTeamPlayers( x ).Count() ).ToArray();

	[Fact]
	public void Teams_are_balanced_on_four_team_maps_and_a_late_joiner_fills_the_smallest()
	{
		World.Fresh();
		// The map info is set before Round loads the map, so the quad map comes up with its four
		// teams.
		GameSystemManager.Current.SetMapInfo( ResourceLibrary.Get<MapInfo>( "maps/data/quad.mapinfo" ) );
		var players = Round( "fortwars", "quad", "a", "b", "c", "d" );
		Assert.True( World.System.FourTeams );
		// Five players, the local one plus a to d, over four teams: the first team gets the extra
		// player, giving [2, 1, 1, 1].
		Assert.Equal( [2, 1, 1, 1], TeamSizes() );

		// Everyone stacked on Red is spread out again, no team more than one ahead.
		players.ForEach( x => x.TeamComponent.SetTeam( Team.Red ) );
		World.System.BalanceTeams();
		// Five players over four teams again, sorted: 1, 1, 1, 2.
		Assert.Equal( [1, 1, 1, 2], TeamSizes().Order() );

		// A player joining mid-round gets a team, one of the smallest.
		World.Join( "late" );
		// From 1, 1, 1, 2 the sixth player turns one of the single-player teams into a two.
		Assert.Equal( [1, 1, 2, 2], TeamSizes().Order() );
	}

	[Fact]
	public void A_banned_player_is_kicked_on_join_and_gets_no_player()
	{
		var output = World.Fresh();
		World.Map( "fortwars" );
		// The first registry entry gives a banned SteamId and its reason; the kick message must
		// quote that reason.
		var (steamId, reason) = SpecialUserRegistry.BannedPlayers[0];

		// Joins a client named troll under the banned SteamId.
		HostConsole.Execute( $"join troll {steamId.Value}" );

		Assert.Contains( $"[kick] troll ({steamId.Value}): You are banned from this server. Reason: {reason}", output.ToString() );
		Assert.DoesNotContain( Connection.All, x => x.DisplayName == "troll" );
		// Only the local player's controller exists, so the banned connection never got one.
		Assert.Single( Game.ActiveScene.GetAll<PlayerController>() );
	}

	[Fact]
	public void Moved_votes_count_once_and_the_winners_are_applied_when_the_round_is_over()
	{
		World.Fresh();
		Round( "fortwars", "main", "bob" );
		var game = World.System;
		var main = ResourceLibrary.Get<MapInfo>( "maps/data/main.mapinfo" );
		var quad = ResourceLibrary.Get<MapInfo>( "maps/data/quad.mapinfo" );
		var fortwars = ResourceLibrary.Get<GamemodeResource>( "gamemodes/fortwars.gamemode" );
		var tdm = ResourceLibrary.Get<GamemodeResource>( "gamemodes/tdm.gamemode" );

		// A mode may end the round itself; the voting opens.
		game.State = GameSystem.GameState.Ending;
		// Setting Ending directly puts exactly one MapVoting into the scene.
		var voting = Assert.Single( Game.ActiveScene.GetAll<MapVoting>() );

		// I change my mind on both votes; bob votes once.
		voting.AddVote( main );
		voting.AddVote( quad );
		voting.AddGamemodeVote( fortwars );
		voting.AddGamemodeVote( tdm );
		game.VoteForMap( quad, null );
		game.VoteForGamemode( tdm, null );
		// Main and fortwars end at 0 because my second vote moved my single vote; quad and tdm get
		// 2, mine plus the one cast through the game system.
		Assert.Equal( [0, 2], [voting.GetVotes( main ), voting.GetVotes( quad )] );
		Assert.Equal( [0, 2], [voting.GetGamemodeVotes( fortwars ), voting.GetGamemodeVotes( tdm )] );

		// Just past EndTime the winners apply: the mode becomes TDM, the map info quad, the state
		// returns to Waiting and every vote count is reset to 0.
		EngineHost.Tick( game.EndTime + 0.5f );
		Assert.IsType<TDM>( GameSystem.GetGamemode() );
		Assert.Equal( quad, GameSystemManager.GetMapInfo() );
		// The voted map replaces the old one.
		Assert.Single( Game.ActiveScene.GetAll<Ballspawner>() );
		Assert.Equal( GameSystem.GameState.Waiting, World.System.State );
		Assert.All( World.System.Votes, x => Assert.Equal( 0, x ) );
	}

	[Fact]
	public void Ball_time_counts_only_during_a_round_and_the_team_with_least_left_leads()
	{
		World.Fresh();
		World.Map( "fortwars" );
		EngineHost.Tick( 1 );
		var game = World.System;
		game.AddBallTime( Team.Red, 400 );
		// With only the local player in, the round hasn't started, so AddBallTime leaves
		// RedTimeHeld at its initial value.
		Assert.Equal( game.InitRedTimeHeld, game.RedTimeHeld );

		World.Join( "bob" );
		EngineHost.Tick( 6 );
		// Both teams start level, so no team leads and GetWinningTeam gives null.
		Assert.Null( game.GetWinningTeam() );
		game.AddBallTime( Team.Blue, 10 );
		// Ten seconds of ball time lowers Blue's time left below Red's, and the team with less
		// left leads.
		Assert.Equal( Team.Blue, game.GetWinningTeam() );
	}

	[Theory]
	[InlineData( "fortwars" )]
	[InlineData( "tdm" )]
	public void A_round_left_by_a_player_waits_and_starts_over_from_building( string gamemode )
	{
		World.Fresh();
		var players = Round( gamemode, "main", "bob" );
		var game = World.System;

		// Bob leaves while building: too few players remain.
		players.Single( x => x.Owner != Connection.Local ).GameObject.Destroy();
		EngineHost.Tick( 0.1f );
		Assert.Equal( GameSystem.GameState.Waiting, game.State );
		Assert.Equal( "Waiting", game.GetStateText() );

		World.Join( "carl" );
		EngineHost.Tick( 6 );
		Assert.Equal( "Build mode", game.GetStateText() );
		// The build timer started again when carl joined: fewer than ten of the BuildTime seconds
		// have passed.
		Assert.True( game.NextState.Relative > game.BuildTime - 10 );
		// Every player, carl included, has a team again after the restart.
		Assert.All( Game.ActiveScene.GetAll<PlayerController>(), x => Assert.NotEqual( Team.None, TeamOf( x ) ) );
	}

	[Fact]
	public void Props_are_counted_per_team_and_per_player()
	{
		World.Fresh();
		var players = Round( "fortwars", "main", "bob" );
		var (me, bob) = (players.Single( x => x.Owner == Connection.Local ), players.Single( x => x.Owner != Connection.Local ));
		// Two crates for me and one for bob, each given its owner's team and owner.
		foreach ( var owner in new[] { me, me, bob } )
		{
			var prop = GameObject.Clone( "prefabs/props/crate.prefab" ).Components.Get<FortwarsProp>();
			prop.SetOwningTeam( TeamOf( owner ) );
			prop.SetOwningPlayer( owner );
		}
		// The held ball takes a team too, but is no built prop.
		Game.ActiveScene.GetAll<RollerMine>().Single().Components.Get<FortwarsProp>().SetOwningTeam( TeamOf( me ) );

		var game = World.System;
		// The ball carries my team too, yet my team shows 2, not 3.
		Assert.Equal( [2, 1], [game.GetTeamPropCount( TeamOf( me ) ), game.GetTeamPropCount( TeamOf( bob ) )] );
		Assert.Equal( [2, 1], [game.GetPlayerPropCount( me.Owner ), game.GetPlayerPropCount( bob.Owner )] );
	}
}
