/*
 * Plays each gamemode far enough to see its rules work: the deathmatch and team deathmatch kill
 * targets, zombie waves that spawn, bite and time out, gun game weapon levels, and the sandbox
 * class pick and prop tool. Start loads the map and ticks once before the others join, so the
 * round starts on the test's later six-second tick. Kill deals overwhelming damage and ticks so
 * the death is handled. Popups and Stat read back the messages and leaderboard values a finished
 * round leaves.
 */
using Fortwars;
using Sandbox.UI;

namespace GameTests;

public class GamemodeTests
{
	/// <summary>A map in the given mode; the others join after the start, so they carry no spawn protection.</summary>
	static T Start<T>( string mode, params string[] others ) where T : Gamemode
	{
		World.Fresh();
		World.Map( mode );
		EngineHost.Tick( 0.1f );
		foreach ( var name in others ) World.Join( name );
		return (T)World.System.CurrentGamemode;
	}

	static PlayerController Me => World.Player( Connection.Local );
	/// <summary>
	/// Index into Connection.All; index 0 is the local connection, so Other(1) is the first player
	/// joined.
	/// </summary>
	static PlayerController Other( int index ) => World.Player( Connection.All[index] );
	static IEnumerable<string> Popups => PopupHolder.Instance.Panel.Children.OfType<Popup>().Select( x => x.Title );
	static IEnumerable<NPC> Zombies => Game.ActiveScene.GetAllComponents<NPC>();

	/// <summary>
	/// Refreshes the leaderboard for the stat and expects at most one entry, the local player's.
	/// </summary>
	static double Stat( string name )
	{
		var board = Sandbox.Services.Leaderboards.GetFromStat( name );
		board.Refresh();
		return board.Entries.SingleOrDefault().Value;
	}

	static void Kill( PlayerController victim, GameObject attacker )
	{
		// 1000 damage is far over full health of 100, so one call kills; the tick lets the death
		// be handled.
		victim.HealthComponent.TakeDamage( attacker, 1000 );
		EngineHost.Tick( 0.1f );
	}

	[Fact]
	public void A_deathmatch_round_is_won_by_reaching_KillsToWin()
	{
		var mode = Start<Deathmatch>( "deathmatch", "bob", "carol" );
		// Lowered from its default so that two kills end the round.
		mode.KillsToWin = 2;
		EngineHost.Tick( 6 );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		// Deathmatch spawns are the points tagged deathmatch; players get no team in this mode.
		var spawns = Game.ActiveScene.GetAllComponents<TeamSpawnPoint>().Where( x => x.Tags.Has( "deathmatch" ) ).Select( x => x.WorldPosition );
		Assert.Contains( Other( 1 ).WorldPosition, spawns );
		Assert.Equal( Team.None, Me.TeamComponent.Team );

		Kill( Other( 1 ), Me.GameObject );
		Assert.Equal( 1, Me.Kills );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );

		Kill( Other( 2 ), Me.GameObject );
		Assert.Equal( GameSystem.GameState.Ending, World.System.State );
		Assert.Contains( "Player wins with 2 kills!", Popups );
		// The local player, shown as Player, wins, and its DM-wins stat reads 1.
		Assert.Equal( 1, Stat( "DM-wins" ) );
	}

	[Fact]
	public void A_zombie_wave_spawns_zombies_that_chase_and_hurt_and_is_complete_once_they_are_killed()
	{
		var mode = Start<ZombieSurvival>( "zombiesurvival", "bob" );
		// A one-second prep and two zombies per wave keep the test short.
		mode.PrepTime = 1;
		mode.BaseZombieCount = 2;
		Other( 1 ).WorldPosition = new Vector3( 1400, 1400, 0 );
		EngineHost.Tick( 6.5f );
		Assert.Equal( ZombieSurvival.SurvivalState.Fighting, mode.CurrentSurvivalState );

		// Zombies arrive one at a time: one after 2.1 s, the second within 2 s more.
		EngineHost.Tick( 2.1f );
		Assert.Single( Zombies );
		EngineHost.Tick( 2f );
		Assert.Equal( 2, Zombies.Count() );
		Assert.Equal( 2, mode.ZombiesRemaining );

		// One zombie 300 away, the other far off; the player (maybe bitten on the way) back to full health.
		var (chaser, other) = (Zombies.First(), Zombies.Last());
		other.WorldPosition = Me.WorldPosition + new Vector3( -1400, -1400, 0 );
		chaser.WorldPosition = Me.WorldPosition + new Vector3( 300, 0, 0 );
		var health = Me.HealthComponent;
		health.ResetHealth();
		// Ticks in 0.1 s steps for at most 3 s, stopping at the first bite.
		for ( var t = 0; t < 30 && health.Health == 100; t++ )
			EngineHost.Tick( 0.1f );
		Assert.Equal( NPC.NPCBehavior.ChasePlayer, chaser.Behavior );
		Assert.True( chaser.WorldPosition.Distance( Me.WorldPosition ) < chaser.AttackDistance );
		// Exactly one bite so far, so health is 100 minus AttackDamage.
		Assert.Equal( 100 - chaser.AttackDamage, health.Health );
		// Just under AttackFireRate later no second bite has landed; the 0.2 s slack covers the
		// bite falling anywhere in the last tick.
		EngineHost.Tick( chaser.AttackFireRate - 0.2f );
		Assert.Equal( 100 - chaser.AttackDamage, health.Health );

		foreach ( var zombie in Zombies.ToList() )
			((Component.IDamageable)zombie).OnDamage( new DamageInfo( 500, Me.GameObject, null ) );
		EngineHost.Tick( 0.1f );
		Assert.Empty( Zombies );
		Assert.Equal( ZombieSurvival.SurvivalState.RoundEnd, mode.CurrentSurvivalState );
		Assert.Contains( "Wave 1 complete! Next wave incoming...", Popups );
		Assert.Equal( 2, Stat( "zombies_killed" ) );
	}

	[Fact]
	public void A_zombie_wave_not_cleared_in_time_ends_the_game()
	{
		var mode = Start<ZombieSurvival>( "zombiesurvival", "bob" );
		mode.PrepTime = 1;
		// A 5 s wave with no growth per wave, so the first wave ends 5 s after fighting starts.
		mode.WaveTime = 5;
		mode.WaveTimeIncrement = 0;
		EngineHost.Tick( 6.1f );
		Assert.Equal( ZombieSurvival.SurvivalState.Fighting, mode.CurrentSurvivalState );

		// 4.5 s into the wave zombies are still alive and the game plays on; 1.5 s more passes the
		// 5 s limit.
		EngineHost.Tick( 4.5f );
		Assert.NotEmpty( Zombies );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		EngineHost.Tick( 1.5f );
		Assert.Equal( GameSystem.GameState.Ending, World.System.State );
		Assert.Contains( "Time's up! You survived 1 waves!", Popups );
		// Ending the game also removes the zombies still alive.
		Assert.Empty( Zombies );
	}

	[Fact]
	public void A_gun_game_kill_advances_the_killer_to_the_next_weapon_and_a_kill_with_the_last_wins()
	{
		// Fourteen others give a fresh victim for every kill, so no player is killed twice on the
		// way up.
		var mode = Start<GunGame>( "gungame", Enumerable.Range( 1, 14 ).Select( x => $"p{x}" ).ToArray() );
		EngineHost.Tick( 6 );
		// At level 0 the pistol is the only item.
		Assert.Equal( "pistol", Me.Inventory.ItemsData.Single().ResourceName );

		Kill( Other( 1 ), Me.GameObject );
		Assert.Equal( 1, mode.GetPlayerLevel( Me ) );
		Assert.Equal( "pistolsilenced", Me.Inventory.ItemsData.Single().ResourceName );
		// Being killed leaves the victim at level 0.
		Assert.Equal( 0, mode.GetPlayerLevel( Other( 1 ) ) );

		// A kill of a new victim at each level, up to the last weapon: a kill with it wins the round.
		for ( var i = 2; i < mode.GetMaxLevel(); i++ )
			Kill( Other( i ), Me.GameObject );
		Assert.Equal( "samauri", Me.Inventory.ItemsData.Single().ResourceName );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		Kill( Other( 14 ), Me.GameObject );
		Assert.Equal( GameSystem.GameState.Ending, World.System.State );
		Assert.Contains( "Player wins Gun Game!", Popups );
		// Gun game counts its wins under the stat named wins.
		Assert.Equal( 1, Stat( "wins" ) );
	}

	[Fact]
	public void A_team_deathmatch_round_is_won_by_the_team_whose_kills_reach_KillsToWin()
	{
		var mode = Start<TDM>( "tdm", "bob", "carol", "dave" );
		mode.KillsToWin = 2;
		EngineHost.Tick( 6 );
		var team = Me.TeamComponent.Team;
		var players = Game.ActiveScene.GetAll<PlayerController>().ToList();
		// Four players split two per team, so Single finds exactly one mate and two foes remain.
		var mate = players.Single( x => x != Me && x.TeamComponent.Team == team );
		var foes = players.Where( x => x.TeamComponent.Team != team ).ToList();

		// Kills add up over the team.
		Kill( foes[0], Me.GameObject );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		// One kill by me and one by my mate reach KillsToWin of 2 together.
		Kill( foes[1], mate.GameObject );
		Assert.Equal( GameSystem.GameState.Ending, World.System.State );
		Assert.Contains( $"{team} wins with 2 kills!", Popups );
		Assert.Equal( 1, Stat( "TDM-wins" ) );
	}

	[Fact]
	public void A_sandbox_class_pick_gives_the_tools_and_a_placed_prop_is_counted()
	{
		Start<SandboxGamemode>( "sandbox", "bob" );
		EngineHost.Tick( 6 );
		var scene = Game.ActiveScene;
		// Clicking the Neo class, then Select, gives its four items in this order.
		Assert.True( UiHost.Click( scene, "Neo" ) );
		Assert.True( UiHost.Click( scene, "Select" ) );
		Assert.Equal( ["neogun", "propgunsandbox", "physgun", "gravgun"], Me.Inventory.ItemsData.Select( x => x.ResourceName ) );

		// Moves the local player, named Player, to x = -1500 before placing.
		HostConsole.Execute( "put Player -1500 0 0" );
		// Slot2 selects the second item, propgunsandbox; a pitch of 45 aims down at the floor
		// ahead.
		Input.Press( "Slot2" );
		Input.AnalogLook = new Angles( 45, 0, 0 );
		EngineHost.Tick( 0.05f );
		Input.Press( "attack1" );
		EngineHost.Tick( 1 );
		Assert.Single( scene.GetAll<FortwarsProp>(), x => x.OwningPlayer == Me );
		// The HUD shows the player's prop count against CustomPropLimit, here 1.
		Assert.Contains( $"1 / {World.System.CustomPropLimit}", UiHost.Dump( scene ) );
	}
}
