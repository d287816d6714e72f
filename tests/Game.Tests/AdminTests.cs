/*
 * Checks that a local player without developer rights gets an empty admin menu and has every admin
 * or cheat console command refused. The test brings a fortwars round to its fighting phase and
 * changes state that those commands would reset: kills, inventory, ball position and an extra
 * prop. It then runs all nine commands, counts one refusal warning per command, and checks that
 * none of that state moved.
 */
using Fortwars;
using Sandbox.UI;

namespace GameTests;

public class AdminTests
{
	[Fact]
	public void A_player_who_is_no_developer_gets_an_empty_admin_menu_and_is_refused_every_admin_command()
	{
		var output = World.Fresh();
		var scene = World.Map( "fortwars" );
		World.Join( "bob" );
		// Six seconds with bob in starts the round; a further BuildTime seconds ends building, so
		// the mode is fighting.
		EngineHost.Tick( 6 );
		var game = World.System;
		EngineHost.Tick( game.BuildTime );
		var mode = (FortwarsMode)GameSystem.GetGamemode();
		Assert.Equal( FortwarsMode.PlayingState.Fighting, mode.CurrentPlayingState );

		var me = World.Player( Connection.Local );
		me.Kills = 3;
		var items = me.Inventory.ItemsData.ToList();
		var ball = Game.ActiveScene.GetAll<RollerMine>().Single();
		// The ball and a cloned crate are placed away from the origin, so gm_reset_ball or
		// prop_remove_all would leave a visible change if either ran.
		ball.WorldPosition = new Vector3( 1000, 0, 24 );
		GameObject.Clone( "prefabs/props/crate.prefab" ).WorldPosition = new Vector3( -1000, 0, 0 );

		// The menu key opens nothing: no title, no buttons.
		Input.Press( "AdminMenu" );
		EngineHost.Tick( 0.1f );
		Assert.DoesNotContain( "MENU", UiHost.Dump( scene ) );
		Assert.False( UiHost.Click( scene, "Reset Game" ) );

		string[] commands = ["gm_reset_players", "gm_reset_ball", "gm_reset_game", "gm_stage_advance", "prop_remove_all", "give_propgun", "give_physgun", "god", "noclip"];
		foreach ( var command in commands ) HostConsole.Execute( command );
		EngineHost.Tick( 0.1f );

		// The warning names the local player by its display name, Player; one is expected per
		// command, nine in all.
		var refusals = output.ToString().Split( '\n' ).Count( x => x.Contains( "[warning] Player Player attempted to cheat without permission." ) );
		Assert.Equal( commands.Length, refusals );
		Assert.Equal( GameSystem.GameState.Playing, game.State );
		Assert.Equal( FortwarsMode.PlayingState.Fighting, mode.CurrentPlayingState );
		Assert.Equal( 3, me.Kills );
		Assert.Equal( items, me.Inventory.ItemsData );
		Assert.True( ball.WorldPosition.x > 900 );
		// Assert.Single with a predicate wants exactly one fwprop-tagged prop, the cloned crate,
		// so prop_remove_all removed nothing.
		Assert.Single( Game.ActiveScene.GetAll<FortwarsProp>(), x => x.Tags.Has( "fwprop" ) );
		Assert.Null( me.Components.Get<PlayerGod>( true ) );
		Assert.False( me.Noclip );
	}
}
