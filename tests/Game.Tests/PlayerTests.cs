/*
 * Each test drives a live scene through the World, EngineHost, Input, UiHost and HostConsole
 * helpers. It resets with World.Fresh, loads a map with World.Map and ticks the engine so players
 * exist. It then acts through key presses, UI clicks, console commands or direct damage. Finally
 * it checks player state, inventory, the text dump of the UI and captured console output. The
 * private helpers gather deaths, class resources, leaderboard totals and team spawn positions.
 */
using Fortwars;
using Sandbox.Events;
using Sandbox.UI;

namespace GameTests;

public class PlayerTests
{
	/// <summary>Records every PlayerDeath the scene sees.</summary>
	private sealed class DeathWatch : Component, IGameEventHandler<PlayerDeath>
	{
		/// <summary>
		/// Deaths are added in the order events arrive, so Assert.Single on this list also proves
		/// that exactly one PlayerDeath was raised.
		/// </summary>
		public List<PlayerDeath> Deaths { get; } = new();
		void IGameEventHandler<PlayerDeath>.OnGameEvent( PlayerDeath e ) => Deaths.Add( e );
	}

	/// <summary>
	/// The watcher is created after the players are set up and before any damage, so it records
	/// only the deaths the test causes.
	/// </summary>
	private static DeathWatch WatchDeaths() => new GameObject( "Watch" ).AddComponent<DeathWatch>();

	/// <summary>
	/// Builds the resource path from the class name, e.g. "juggernaut" gives
	/// "classes/juggernaut.class".
	/// </summary>
	private static PlayerClass Class( string name ) => ResourceLibrary.Get<PlayerClass>( $"classes/{name}.class" );

	private static double StatOf( string stat )
	{
		// Refresh runs before Entries is read. The local player's entries are then summed, so a
		// single entry of 1 yields 1.
		var board = Sandbox.Services.Leaderboards.GetFromStat( stat );
		board.Refresh();
		return board.Entries.Where( x => x.SteamId == Connection.Local.SteamId.Value ).Sum( x => x.Value );
	}

	/// <summary>
	/// Spawn points tagged "deathmatch" are excluded. Assert.Contains compares positions exactly,
	/// so a respawn must land on a point and not near it.
	/// </summary>
	private static IEnumerable<Vector3> SpawnsOf( Team team ) =>
		Game.ActiveScene.GetAll<TeamSpawnPoint>().Where( x => x.Team == team && !x.Tags.Has( "deathmatch" ) ).Select( x => x.WorldPosition );

	[Fact]
	public void A_player_killed_by_another_is_counted_and_respawns_at_a_team_spawn()
	{
		World.Fresh();
		World.Map( "tdm" );
		EngineHost.Tick( 0.1f );
		var bobConnection = World.Join( "bob" );
		// Six seconds of ticks give the joined player time to spawn and get a team before either
		// player is read.
		EngineHost.Tick( 6 );
		var me = World.Player( Connection.Local );
		var bob = World.Player( bobConnection );
		var watch = WatchDeaths();
		var teams = (me.TeamComponent.Team, bob.TeamComponent.Team);
		// Sorting the pair lets either team assignment pass, but it still requires one Red and one
		// Blue player.
		Assert.Equal( new[] { Team.Red, Team.Blue }, new[] { teams.Item1, teams.Item2 }.Order() );
		// The local view is captured before the hit so the next assert can show that only the
		// victim's view is kicked.
		var look = me.EyeAngles;

		// 500 damage is expected to kill in one hit, as every assert below requires.
		bob.HealthComponent.TakeDamage( me.GameObject, 500, bob.WorldPosition );

		// The hit kicks the victim's view, not the attacker's.
		Assert.Equal( look, me.EyeAngles );

		var death = Assert.Single( watch.Deaths );
		Assert.Same( bob, death.Player );
		Assert.Same( me.GameObject, death.Attacker );
		// The tuple reads (my kills, my deaths, bob's kills, bob's deaths).
		Assert.Equal( (1, 0, 0, 1), (me.Kills, me.Deaths, bob.Kills, bob.Deaths) );
		Assert.Equal( 1, me.Components.Get<KillStreakTracker>().CurrentStreak );
		Assert.Equal( 1, StatOf( "kills" ) );
		Assert.True( bob.IsRespawning );
		Assert.True( bob.Tags.Has( "respawning" ) );
		Assert.False( bob.Body.Enabled );

		// Ticking just past RespawnTime lets the respawn finish before its effects are checked.
		EngineHost.Tick( bob.RespawnTime + 0.1f );

		Assert.False( bob.IsRespawning );
		Assert.False( bob.Tags.Has( "respawning" ) );
		Assert.True( bob.Body.Enabled );
		Assert.False( bob.HealthComponent.IsDead );
		Assert.Equal( bob.HealthComponent.MaxHealth, bob.HealthComponent.Health );
		Assert.True( bob.HealthComponent.HasSpawnProtection );
		// Back at a spawn of the team the player was on.
		Assert.Equal( teams, (me.TeamComponent.Team, bob.TeamComponent.Team) );
		Assert.Contains( bob.WorldPosition, SpawnsOf( bob.TeamComponent.Team ) );
	}

	[Fact]
	public void Picking_a_class_in_the_class_select_gives_its_weapon_ability_and_health()
	{
		World.Fresh();
		var scene = World.Map( "deathmatch" );
		EngineHost.Tick( 0.1f );
		var me = World.Player( Connection.Local );

		// The FWmenu input opens the class select, whose entries then appear in the UI dump.
		Input.Press( "FWmenu" );
		EngineHost.Tick( 0.1f );
		Assert.Contains( "Juggernaut", UiHost.Dump( scene ) );
		Assert.True( UiHost.Click( scene, "Juggernaut" ) );
		Assert.True( UiHost.Click( scene, "Select" ) );
		EngineHost.Tick( 0.1f );

		Assert.DoesNotContain( "Juggernaut", UiHost.Dump( scene ) );
		Assert.Same( Class( "juggernaut" ), me.Inventory.SelectedClass );
		// Order matters here: the class weapon comes first and the gravgun second, so Items[0] is
		// the current, enabled item and Items[1] stays disabled.
		Assert.Equal( new[] { "weapons/lmg.weapons", "weapons/gravgun.weapons" }, me.Inventory.ItemsData.Select( x => x.ResourcePath ) );
		Assert.Same( me.Inventory.Items[0], me.Inventory.CurrentItem );
		Assert.True( me.Inventory.CurrentItem.Enabled );
		Assert.False( me.Inventory.Items[1].Enabled );
		Assert.IsType<Juggernaut>( me.Ability );
		Assert.Equal( (200, 200), (me.HealthComponent.Health, me.HealthComponent.MaxHealth) );
		Assert.Equal( (240f, 360f, 300f), (me.WalkSpeed, me.RunSpeed, me.JumpForce) );
	}

	[Fact]
	public void A_spawn_point_is_set_or_removed_as_the_mode_allows()
	{
		World.Fresh();
		World.Map( "fortwars" );
		EngineHost.Tick( 0.1f );
		var me = World.Player( Connection.Local );
		var mode = (FortwarsMode)World.System.CurrentGamemode;

		// Building: a point where the player stands; pressing again moves it.
		mode.CurrentPlayingState = FortwarsMode.PlayingState.Building;
		// Positions are set directly so the spawn point's location can be compared exactly.
		me.WorldPosition = new Vector3( 100, 200, 0 );
		Input.Press( "SetSpawnPoint" );
		EngineHost.Tick( 0.05f );
		var first = me.RespawnPoint;
		Assert.Equal( new Vector3( 100, 200, 0 ), first.WorldPosition );
		me.WorldPosition = new Vector3( 300, 200, 0 );
		Input.Press( "SetSpawnPoint" );
		EngineHost.Tick( 0.05f );
		// The earlier point is destroyed rather than moved, so the old reference becomes invalid.
		Assert.False( first.IsValid() );
		Assert.Equal( new Vector3( 300, 200, 0 ), me.RespawnPoint.WorldPosition );

		// A set point is where the player respawns.
		me.WorldPosition = Vector3.Zero;
		me.Respawn();
		Assert.Equal( new Vector3( 300, 200, 0 ), me.WorldPosition );

		// Fighting: the set point is removed and no new one is made.
		mode.CurrentPlayingState = FortwarsMode.PlayingState.Fighting;
		// The reference is kept so the test can check that the point is destroyed once Fighting
		// begins.
		var set = me.RespawnPoint;
		Input.Press( "SetSpawnPoint" );
		EngineHost.Tick( 0.05f );
		Assert.False( set.IsValid() );
		Assert.Null( me.RespawnPoint );
		Input.Press( "SetSpawnPoint" );
		EngineHost.Tick( 0.05f );
		Assert.Null( me.RespawnPoint );

		// Deathmatch allows none.
		World.Fresh();
		// A fresh deathmatch scene needs a new lookup of the local player, because `me` belongs to
		// the discarded scene.
		World.Map( "deathmatch" );
		EngineHost.Tick( 0.1f );
		Input.Press( "SetSpawnPoint" );
		EngineHost.Tick( 0.05f );
		Assert.Null( World.Player( Connection.Local ).RespawnPoint );
	}

	[Fact]
	public void An_ability_spends_its_charge_only_when_there_is_enough()
	{
		World.Fresh();
		World.Map( "deathmatch" );
		EngineHost.Tick( 0.1f );
		var me = World.Player( Connection.Local );
		me.Inventory.AddClass( Class( "juggernaut" ) );
		// Health starts at 50 so an ability's heal shows up as a change.
		me.HealthComponent.Health = 50;

		// 30 is too little charge to activate. The bar may refill a little during the 0.05 s tick,
		// hence the 30–31 range.
		me.AbilityBar = 30;
		Input.Press( "ActivateAbility" );
		EngineHost.Tick( 0.05f );
		Assert.Equal( 50, me.HealthComponent.Health );
		Assert.InRange( me.AbilityBar, 30f, 31f );

		me.AbilityBar = 60;
		Input.Press( "ActivateAbility" );
		EngineHost.Tick( 0.05f );
		// With 60 charge the ability fires: health goes from 50 to 100 and the bar drops to about
		// 10, so the use costs 50.
		Assert.Equal( 100, me.HealthComponent.Health );
		Assert.InRange( me.AbilityBar, 10f, 11f );

		// The charge comes back over time, up to 100.
		EngineHost.Tick( 20 );
		// After 20 seconds the bar is exactly 100, which shows that the refill stops at that
		// value.
		Assert.Equal( 100f, me.AbilityBar );
	}

	[Fact]
	public void Adding_a_null_or_held_weapon_changes_nothing()
	{
		World.Fresh();
		World.Map( "deathmatch" );
		EngineHost.Tick( 0.1f );
		var inventory = World.Player( Connection.Local ).Inventory;
		var pistol = ResourceLibrary.Get<WeaponData>( "weapons/pistol.weapons" );
		// ClearAll empties the inventory so the counts below start from zero.
		inventory.ClearAll();

		inventory.AddItem( null );
		Assert.Empty( inventory.Items );
		Assert.Null( inventory.CurrentItem );

		inventory.AddItem( pistol );
		// Adding the same pistol a second time must add neither an item nor its data.
		inventory.AddItem( pistol );
		Assert.Single( inventory.Items );
		Assert.Single( inventory.ItemsData );
	}

	[Fact]
	public void Two_kills_in_a_row_show_a_double_kill_and_dying_ends_the_streak()
	{
		// World.Fresh returns the captured console output, which is later searched for the streak
		// message and the sound line.
		var output = World.Fresh();
		var scene = World.Map( "deathmatch" );
		EngineHost.Tick( 0.1f );
		var bob = World.Player( World.Join( "bob" ) );
		var carl = World.Player( World.Join( "carl" ) );
		var me = World.Player( Connection.Local );
		var streak = me.Components.Get<KillStreakTracker>();

		bob.HealthComponent.TakeDamage( me.GameObject, 500 );
		// After one kill no streak notice is shown yet.
		Assert.DoesNotContain( "kill!", UiHost.Dump( scene ) );
		carl.HealthComponent.TakeDamage( me.GameObject, 500 );
		EngineHost.Tick( 0.05f );

		Assert.Equal( 2, streak.CurrentStreak );
		// Newlines are stripped because the dump can split one notice across lines.
		Assert.Contains( "Player - Double kill!", UiHost.Dump( scene ).Replace( "\n", "" ) );
		Assert.Contains( "Player is on a Double kill!", output.ToString() );
		Assert.Contains( "[sound] sounds/killstreak/doublekill.sound", output.ToString() );

		// The notice goes after a while; the local player's spawn protection too.
		EngineHost.Tick( 10 );
		Assert.DoesNotContain( "Double kill!", UiHost.Dump( scene ) );

		// When bob kills me, the current streak resets to 0 while the highest streak keeps the 2.
		me.HealthComponent.TakeDamage( bob.GameObject, 500 );
		Assert.Equal( (0, 2), (streak.CurrentStreak, streak.HighestStreak) );
	}

	[Fact]
	public void Neo_leaps_only_in_the_air_Ninja_and_Slide_only_from_the_ground_Samurai_anywhere()
	{
		World.Fresh();
		World.Map( "deathmatch" );
		EngineHost.Tick( 0.1f );
		var me = World.Player( Connection.Local );
		var body = me.shrimpleCharacterController;
		// (class, usable on the ground, usable in the air): Ninja leaps up, the others along the view (+x).
		foreach ( var (name, ground, air) in new[] { ("neo", false, true), ("ninja", true, false), ("samurai", true, true), ("slide", true, false) } )
		{
			me.Inventory.AddClass( Class( name ) );
			foreach ( var inAir in new[] { false, true } )
			{
				// Each pass resets the position and ticks, so the player starts on the ground.
				me.SetWorld( new Transform( new Vector3( -1000, 0, 0 ) ) );
				EngineHost.Tick( 0.1f );
				// The jump is followed by a tick so the player is in the air when the ability is
				// pressed.
				if ( inAir ) Input.Press( "jump" );
				EngineHost.Tick( 0.1f );
				// With a full bar, only the ground or air rule decides whether the ability fires.
				me.AbilityBar = 100;
				Input.Press( "ActivateAbility" );
				EngineHost.Tick( 0.05f );
				var used = inAir ? air : ground;
				// Ninja is judged by upward velocity (z) and the others by forward velocity (x).
				// Any speed above 400 counts as a use.
				Assert.Equal( used, (name == "ninja" ? body.Velocity.z : body.Velocity.x) > 400 );
				// Starting from 100, a bar below 60 shows that the charge was spent.
				Assert.Equal( used, me.AbilityBar < 60 );
			}
		}
	}

	[Fact]
	public void The_scoreboard_shows_while_score_is_held_and_esc_opens_the_pause_menu_with_its_leaderboard_and_about()
	{
		World.Fresh();
		var scene = World.Map( "fortwars" );
		// A second player joins so the scoreboard has team rows to show.
		World.Join( "bob" );
		EngineHost.Tick( 6 );
		// Ui() builds a new dump on every call, so each assert sees the current UI.
		string Ui() => UiHost.Dump( scene );

		Input.Hold( "score" );
		EngineHost.Tick( 0.05f );
		Assert.Contains( "Blue Team", Ui() );
		Input.Release( "score" );
		EngineHost.Tick( 0.05f );
		Assert.DoesNotContain( "Blue Team", Ui() );

		Assert.DoesNotContain( "Resume", Ui() );
		// The esc console command toggles the pause menu.
		HostConsole.Execute( "esc" );
		EngineHost.Tick( 0.05f );
		Assert.Contains( "Resume", Ui() );
		Assert.True( UiHost.Click( scene, "Leaderboards" ) );
		Assert.True( UiHost.Click( scene, "About" ) );
		EngineHost.Tick( 0.05f );
		Assert.Contains( "Leaderboard - Kills", Ui() );
		Assert.Contains( "Ball time held to win: 5 min", Ui() );

		// A second esc closes the pause menu together with the leaderboard panel it opened.
		HostConsole.Execute( "esc" );
		EngineHost.Tick( 0.05f );
		Assert.DoesNotContain( "Resume", Ui() );
		Assert.DoesNotContain( "Leaderboard - Kills", Ui() );
	}
}
