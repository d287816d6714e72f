/*
 * Checks weapons and tools as a player uses them: pistol damage, ammo and reload, friendly fire,
 * grenade blast falloff, the gravgun's grab, throw and punt on the ball, and the prop tool's
 * limits. Setup pushes NextState 600 s out so the state doesn't move on, and puts the local player
 * first in its array at the origin. Give replaces the inventory with one weapon and returns its
 * component, Aim turns the eyes toward a point, and Press taps an action and lets 0.25 s pass so
 * it takes effect.
 */
using Fortwars;
using Sandbox.Events;

namespace GameTests;

public class ItemTests
{
	/// <summary>
	/// The first WeaponData with that ResourceName; LINQ First throws if none matches.
	/// </summary>
	static WeaponData Data( string name ) => ResourceLibrary.GetAll<WeaponData>().First( x => x.ResourceName == name );

	/// <summary>The player's only item becomes the given weapon.</summary>
	static T Give<T>( PlayerController player, string weapon ) where T : Item
	{
		player.Inventory.ClearAll();
		player.Inventory.AddItem( Data( weapon ) );
		return player.Inventory.CurrentItem.Components.Get<T>();
	}

	/// <summary>
	/// Aims from the eye position, not the feet, so the look line passes through the given point.
	/// </summary>
	static void Aim( PlayerController player, Vector3 at ) => player.EyeAngles = Rotation.LookAt( at - player.Eye.WorldPosition ).Angles();

	static void Press( string action )
	{
		Input.Press( action );
		EngineHost.Tick( 0.25f );
	}

	/// <summary>
	/// A map in the given mode kept waiting (no round starts), others joined after the start (so they
	/// carry no spawn protection), the local player at the origin.
	/// </summary>
	static PlayerController[] Setup( string mode, params string[] others )
	{
		World.Fresh();
		World.Map( mode );
		EngineHost.Tick( 0.1f );
		// Join returns the new connection and Player maps it to its controller; the local player
		// is prepended, so index 0 is always me.
		var players = others.Select( World.Join ).Select( World.Player ).Prepend( World.Player( Connection.Local ) ).ToArray();
		World.System.NextState = 600;
		players[0].WorldPosition = Vector3.Zero;
		return players;
	}

	[Fact]
	public void Shooting_another_player_damages_and_kills_while_ammo_lasts()
	{
		var players = Setup( "deathmatch", "bob" );
		var (me, bob) = (players[0], players[1]);
		bob.WorldPosition = new Vector3( 200, 0, 0 );
		var pistol = Give<Weapon>( me, "pistol" );
		var bobChest = bob.WorldPosition + Vector3.Up * 40;

		// With the magazine empty, attack1 deals no damage.
		pistol.Ammo = 0;
		Aim( me, bobChest );
		Press( "attack1" );
		Assert.Equal( 100, bob.HealthComponent.Health );

		Press( "reload" );
		// Reload fills the pistol to 12.
		Assert.Equal( 12, pistol.Ammo );
		for ( var shot = 1; shot <= 5; shot++ )
		{
			Aim( me, bobChest );
			Press( "attack1" );
			// Each hit takes 20, so health goes 80, 60, 40, 20, 0; Math.Max keeps the fifth
			// expectation at 0.
			Assert.Equal( Math.Max( 100 - 20 * shot, 0 ), bob.HealthComponent.Health );
		}

		Assert.True( bob.HealthComponent.IsDead );
		Assert.Equal( 1, me.Kills );
		Assert.Equal( 1, bob.Deaths );
		// Five shots out of 12 leave 7.
		Assert.Equal( 7, pistol.Ammo );
	}

	[Fact]
	public void A_shot_spares_a_teammate_when_friendly_fire_is_off()
	{
		var players = Setup( "tdm", "bob" );
		var (me, bob) = (players[0], players[1]);
		bob.WorldPosition = new Vector3( 200, 0, 0 );
		me.TeamComponent.SetTeam( Team.Red );
		Give<Weapon>( me, "pistol" );

		// As a Red teammate bob is spared at 100; as a Blue foe one 20-damage shot leaves 80.
		foreach ( var (team, health) in new[] { (Team.Red, 100), (Team.Blue, 80) } )
		{
			bob.TeamComponent.SetTeam( team );
			Aim( me, bob.WorldPosition + Vector3.Up * 40 );
			Press( "attack1" );
			Assert.Equal( health, bob.HealthComponent.Health );
		}
	}

	[Fact]
	public void A_grenade_explodes_on_its_fuse_with_falloff_sparing_friends_and_quartering_self_damage()
	{
		var players = Setup( "tdm", "bob", "carol" );
		var (me, bob, carol) = (players[0], players[1], players[2]);
		me.TeamComponent.SetTeam( Team.Red );
		carol.TeamComponent.SetTeam( Team.Red );
		bob.TeamComponent.SetTeam( Team.Blue );
		bob.WorldPosition = new Vector3( -150, 0, 0 );
		carol.WorldPosition = new Vector3( 0, 200, 0 );
		Give<Weapon>( me, "grenadier" );

		// A pitch of 89 looks almost straight down, so the grenade lands at the player's feet.
		me.EyeAngles = new Angles( 89, 0, 0 );
		Press( "attack1" );
		// Four seconds after the throw it hasn't gone off; one more second and it has, so the fuse
		// is between those times, plus the 0.25 s in Press.
		EngineHost.Tick( 4f );
		var grenade = Game.ActiveScene.GetAllComponents<GrenadeObject>().Single();
		Assert.False( grenade.BlownUp );
		Assert.Equal( me.GameObject, grenade.Owner );

		var feet = me.WorldPosition;
		EngineHost.Tick( 1f );
		Assert.False( grenade.IsValid() );
		// The blast centre is the particle effect that carries a SelfDestruct.
		var blast = Game.ActiveScene.GetAllComponents<ParticleEffect>().Single( x => x.Components.Get<SelfDestruct>() != null ).WorldPosition;
		// Damage is 100 × (1.2 − d / 500), with d from the blast to 64 units above the feet,
		// clamped to 0 to 100; d = 150 gives 90, d = 100 or less the full 100.
		int Expected( Vector3 at ) => (int)Math.Clamp( 100 * (1.2f - blast.Distance( at + Vector3.Up * 64 ) / 500), 0, 100 );

		// Bob must be inside the falloff band, so his check isn't trivially 0 or 100.
		Assert.InRange( Expected( bob.WorldPosition ), 21, 99 );
		Assert.Equal( 100 - Expected( bob.WorldPosition ), bob.HealthComponent.Health );
		// Carol is on my team, so the blast spares her.
		Assert.Equal( 100, carol.HealthComponent.Health );
		// Self damage is a quarter of the amount, truncated; at the full 100 that leaves 75.
		Assert.Equal( 100 - (int)(Expected( feet ) * 0.25f), me.HealthComponent.Health );
	}

	/// <summary>Records the gravgun's events on the object they act on.</summary>
	sealed class EventLog : Component, IGameEventHandler<OnGrab>, IGameEventHandler<OnDrop>, IGameEventHandler<OnThrow>, IGameEventHandler<OnPunt>
	{
		/// <summary>
		/// Events in arrival order, compared with the exact sequence at the end.
		/// </summary>
		public List<string> Events { get; } = new();
		public void OnGameEvent( OnGrab e ) => Events.Add( "grab" );
		public void OnGameEvent( OnDrop e ) => Events.Add( "drop" );
		public void OnGameEvent( OnThrow e ) => Events.Add( "throw" );
		public void OnGameEvent( OnPunt e ) => Events.Add( "punt" );
	}

	[Fact]
	public void The_gravgun_holds_the_ball_in_the_team_colour_counting_ball_time()
	{
		World.Fresh();
		World.Map( "fortwars" );
		EngineHost.Tick( 0.1f );
		World.Join( "bob" );
		EngineHost.Tick( 6 );
		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		var me = World.Player( Connection.Local );
		var team = me.TeamComponent.Team;
		var ball = Game.ActiveScene.GetAllComponents<RollerMine>().Single();
		var log = ball.AddComponent<EventLog>();
		var gravgun = Give<Gravgun>( me, "gravgun" );

		// Stops the ball, sets it 150 units ahead of the player, ticks so both positions settle,
		// then aims at it.
		void Place()
		{
			ball.Rigidbody.Velocity = Vector3.Zero;
			ball.WorldPosition = new Vector3( 0, 0, 24 );
			me.WorldPosition = new Vector3( -150, 0, 0 );
			EngineHost.Tick( 0.1f );
			Aim( me, ball.WorldPosition );
		}

		Place();
		// Holding attack2 for 2 s grabs the ball; the holder's team time left drops by about that
		// long, 1.8 to 2.1 s.
		var before = World.System.GetTimeHeld( team );
		Input.Hold( "attack2" );
		EngineHost.Tick( 2f );
		Assert.True( ball.Tags.Has( "grabbedgrav" ) );
		Assert.Equal( ball.Rigidbody, gravgun.Held );
		Assert.Equal( team, ball.Components.Get<FortwarsProp>().OwningTeam );
		Assert.Equal( team == Team.Red ? Color.Red : Color.Blue, ball.Components.Get<ModelRenderer>().Tint );
		Assert.InRange( before - World.System.GetTimeHeld( team ), 1.8f, 2.1f );
		// The other team never held the ball, so its time stays at 300.
		Assert.Equal( 300f, World.System.GetTimeHeld( team == Team.Red ? Team.Blue : Team.Red ) );

		Input.Release( "attack2" );
		EngineHost.Tick( 0.1f );
		Assert.False( ball.Tags.Has( "grabbedgrav" ) );
		// After release the time stops counting: 0.5 s later it is unchanged.
		var held = World.System.GetTimeHeld( team );
		EngineHost.Tick( 0.5f );
		Assert.Equal( held, World.System.GetTimeHeld( team ) );

		Place();
		Input.Hold( "attack2" );
		EngineHost.Tick( 0.1f );
		// Attack1 while holding throws the ball faster than 500 units per second.
		Press( "attack1" );
		Input.Release( "attack2" );
		Assert.Null( gravgun.Held );
		Assert.True( ball.Rigidbody.Velocity.Length > 500 );

		Place();
		// Attack1 without a hold punts the resting ball.
		Press( "attack1" );
		Assert.True( ball.Rigidbody.Velocity.Length > 500 );
		// Grab and drop come from the first hold, grab and throw from the second, punt from the
		// third.
		Assert.Equal( new[] { "grab", "drop", "grab", "throw", "punt" }, log.Events );
	}

	[Fact]
	public void The_prop_tool_places_props_up_to_the_limit()
	{
		// Per player against CustomPropLimit in Deathmatch, per team against TeamPropLimit otherwise.
		foreach ( var (mode, team) in new[] { ("deathmatch", Team.None), ("fortwars", Team.Red) } )
		{
			// Setup calls World.Fresh, so the second mode starts without the first mode's props.
			var me = Setup( mode, "bob" )[0];
			me.TeamComponent.SetTeam( team );
			me.WorldPosition = new Vector3( -1000, 0, 0 );
			// The limit under test is 3 and the other one 50, so five presses stop at 3 either
			// way.
			World.System.CustomPropLimit = team == Team.None ? 3 : 50;
			World.System.TeamPropLimit = team == Team.None ? 50 : 3;
			Give<PropTool>( me, "propgun" );
			me.EyeAngles = new Angles( 45, 0, 0 );

			for ( var i = 0; i < 5; i++ )
				Press( "attack1" );

			var props = Game.ActiveScene.GetAllComponents<FortwarsProp>().ToList();
			Assert.Equal( 3, props.Count );
			Assert.All( props, x => Assert.True( x.Tags.Has( "fwprop" ) && x.OwningPlayer == me && x.OwningTeam == team ) );
			// -936 is 64 units ahead of the player at -1000; at a 45-degree pitch the aim meets
			// the floor as far ahead as the eye is high.
			Assert.True( props[0].WorldPosition.Distance( new Vector3( -936, 0, 0 ) ) < 1 );
		}
	}
}
