// The BNB scene: the drill, loadout selectors, lobby browser, target dummy, and MathB's rules.
using System.IO;
using BNB;
using BNB.UI;
using Host;
using Sandbox.Network;
using Sandbox.UI;

namespace GameTests;

public class BnbTests
{
	static StringWriter Bnb()
	{
		var output = World.Fresh();
		EngineHost.LoadScene( GameSetup.BnbScene );
		EngineHost.Tick( 0.1f );
		return output;
	}

	static BNB.Player Pawn() => Client.Local.TryGetPawn<BNB.Player>( out var player ) ? player : null;

	[Fact]
	public void The_drill_spins_up_hurts_a_unit_in_front_and_turns_an_emptied_voxel_into_a_block()
	{
		Bnb();
		var player = Pawn();
		var drill = player.Inventory.Get<DrillGear>();
		var blocks = player.Inventory.Get<BlockGear>();
		var map = VoxelMap.Instance;
		var voxel = new Vector3Int( 3, 0, 2 );

		// A unit between the player and the wall takes one melee hit once the drill is at full speed.
		var body = new GameObject( Game.ActiveScene, "Unit" );
		body.WorldPosition = new Vector3( 48, 0, 0 );
		var unit = body.AddComponent<UnitComponent>();
		body.AddComponent<BoxCollider>().Scale = new Vector3( 16, 64, 200 );

		Input.Hold( "Primary" );
		EngineHost.Tick( 0.3f );
		Assert.InRange( drill.MoveSpeedScale, 0.8f, 0.95f );
		Assert.Equal( 100, unit.Health );

		EngineHost.Tick( 0.6f );
		Assert.Equal( 93, unit.Health );
		Assert.Equal( DamageType.Melee, unit.LastDamage.Type );
		Assert.Equal( player.Unit, unit.LastDamage.Attacker );
		Assert.True( map.GetByOffset( voxel ).HasVoxel );
		body.Destroy();

		// 12 damage every half second empties the voxel; only then does it give a block.
		for ( var i = 0; i < 200 && map.GetByOffset( voxel ).HasVoxel; i++ )
		{
			Assert.Equal( 0, blocks.Count );
			EngineHost.Tick( 0.05f );
		}
		Assert.False( map.GetByOffset( voxel ).HasVoxel );
		Assert.Equal( 1, blocks.Count );
		Assert.InRange( drill.DrillCapacity, 92, 96 );
		Assert.True( drill.MoveSpeedScale < 0.76f );

		// Drilling on at the hole gives no more blocks than the voxels it empties.
		EngineHost.Tick( 1f );
		Assert.Equal( 1, blocks.Count );

		// Released, the charge refills.
		Input.Release( "Primary" );
		var charge = drill.DrillCapacity;
		EngineHost.Tick( 3f );
		Assert.True( drill.DrillCapacity > charge );

		// Held on with the charge gone, the drill winds down and no longer slows the player.
		Input.Hold( "Primary" );
		EngineHost.Tick( 1f );
		drill.DrillCapacity = 0;
		EngineHost.Tick( 2f );
		Assert.Equal( 1f, drill.MoveSpeedScale );
	}

	[Fact]
	public void A_loadout_selector_cycles_its_slot_both_ways_and_stores_the_choice_on_the_client()
	{
		Bnb();
		var selector = Game.ActiveScene.GetAllComponents<BnbScreen>().Single().Panel.Descendants
			.OfType<LoadoutSelector>().Single( x => x.Slot == LoadoutSlot.Primary );
		void Click( string text ) => selector.Descendants.OfType<Button>().Single( b => b.Text == text ).OnClicked();
		string Chosen() => Client.Local.Loadout[LoadoutSlot.Primary];

		// The slot starts on an allowed entry; step right to the first of the slot's list.
		Assert.Contains( Chosen(), new[] { "rifle", "minigun", "drill" } );
		for ( var i = 0; i < 3 && Chosen() != "rifle"; i++ )
			Click( ">" );
		Assert.Equal( "rifle", Chosen() );

		Click( "<" );
		Assert.Equal( "drill", Chosen() );
		Click( "<" );
		Assert.Equal( "minigun", Chosen() );
		Click( ">" );
		Click( ">" );
		Assert.Equal( "rifle", Chosen() );
		Assert.Contains( "Rifle", UiHost.Dump( Game.ActiveScene ) );
	}

	[Fact]
	public void The_lobby_browser_lists_other_lobbies_and_joins_the_selected_one()
	{
		var output = World.Fresh();
		HostConsole.Execute( "lobby add alice forest 3 8" );
		Networking.AddLobby( new LobbyInformation { LobbyId = 9, OwnerId = (ulong)Connection.Local.SteamId.Value, Name = "mine", Map = "desert", Members = 1, MaxMembers = 4 } );
		EngineHost.LoadScene( GameSetup.BnbScene );
		EngineHost.Tick( 0.1f );

		var ui = UiHost.Dump( Game.ActiveScene );
		Assert.Contains( "alice", ui );
		Assert.Contains( "3/8", ui );
		Assert.DoesNotContain( "mine", ui );

		Assert.True( UiHost.Click( Game.ActiveScene, "alice" ) );
		Assert.Contains( "3/8 players", UiHost.Dump( Game.ActiveScene ) );
		Assert.True( UiHost.Click( Game.ActiveScene, "Join" ) );
		Assert.Contains( "[network] connect to lobby 1", output.ToString() );
	}

	[Fact]
	public void The_target_dummy_strafes_then_teleports_and_its_command_is_refused_to_a_non_developer()
	{
		var output = Bnb();
		var placed = Game.ActiveScene.GetAllComponents<TargetPracticeMan>().Count();
		ConsoleSystem.Run( "bnb_target_practice" );
		EngineHost.Tick( 0.1f );
		Assert.Equal( placed, Game.ActiveScene.GetAllComponents<TargetPracticeMan>().Count() );
		Assert.DoesNotContain( "Unknown command", output.ToString() );

		var start = new Vector3( 0, 0, 200 );
		var man = GameObject.Clone( "prefabs/bnb/targetpractice.prefab" ).GetComponent<TargetPracticeMan>();
		man.StartingPosition = man.WorldPosition = start;
		man.StartingRotation = Rotation.Identity;
		var npc = man.GameObject.Components.Get<BNB.NPC>( FindMode.EverythingInSelfAndDescendants );

		// Strafing for 5 s: it walks along its right and left at 300 u/s, never leaving the line.
		EngineHost.Tick( 1f );
		Assert.Equal( 300f, npc.WishVelocity.Length, 1 );
		Assert.NotEqual( start, npc.WorldPosition );
		Assert.Equal( start.z, npc.WorldPosition.z, 1 );
		EngineHost.Tick( 3.5f );
		Assert.NotEqual( 0f, npc.WishVelocity.Length );

		// Then 3 s of teleports: standing still between jumps every half second.
		EngineHost.Tick( 1f );
		Assert.Equal( 0f, npc.WishVelocity.Length );
		var spot = npc.WorldPosition;
		EngineHost.Tick( 0.6f );
		Assert.NotEqual( spot, npc.WorldPosition );
		Assert.InRange( npc.WorldPosition.z, start.z, start.z + 200 );

		// Then strafing again, back on the line through the start.
		EngineHost.Tick( 2.2f );
		Assert.NotEqual( 0f, npc.WishVelocity.Length );
		Assert.Equal( start.z, npc.WorldPosition.z, 1 );
	}

	[Fact]
	public void MathB_rounds_halves_away_from_zero_wraps_around_and_aims_out_of_range_launches()
	{
		Assert.Equal( 3, MathB.RoundToInt( 2.5f ) );
		Assert.Equal( -3, MathB.RoundToInt( -2.5f ) );
		Assert.Equal( 2, MathB.RoundToInt( 2.4f ) );
		Assert.Equal( -2, MathB.RoundToInt( -2.4f ) );

		Assert.Equal( 3, MathB.WrapAround( -1, 4 ) );
		Assert.Equal( 0, MathB.WrapAround( -4, 4 ) );
		Assert.Equal( 1, MathB.WrapAround( 5, 4 ) );
		Assert.Equal( 2, MathB.WrapAround( 2, 4 ) );

		// The integer decay stays below 1, as the float one does.
		Assert.Equal( 0, MathB.ExponentialDecay( 1, 1f ) );

		// In range: the low arc of speed 20 over 20 units under gravity 10 is about 15 degrees, 1.04 s.
		var low = MathB.CalculateLaunchDirection( Vector3.Zero, new Vector3( 20, 0, 0 ), 20, 10, true, out var time );
		Assert.Equal( 15f, MathF.Asin( low.z ) * 180f / MathF.PI, 0 );
		Assert.Equal( 1.04f, time, 2 );
		var high = MathB.CalculateLaunchDirection( Vector3.Zero, new Vector3( 20, 0, 0 ), 20, 10, false, out _ );
		Assert.Equal( 75f, MathF.Asin( high.z ) * 180f / MathF.PI, 0 );

		// Out of range: no time to reach, and it still aims up and towards the target.
		var far = MathB.CalculateLaunchDirection( Vector3.Zero, new Vector3( 0, 100, 0 ), 10, 10, true, out time );
		Assert.Equal( 0f, time );
		Assert.Equal( MathF.Atan( 100f / 1000f ), MathF.Asin( far.z ), 3 );
		Assert.True( far.y > 0.99f && MathF.Abs( far.x ) < 0.001f );
	}
}
