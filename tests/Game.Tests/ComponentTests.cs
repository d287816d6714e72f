/*
 * Tests components that act over time, each in a fresh world driven by fixed EngineHost ticks: the
 * AFK checker, a zombie ragdoll's fade and destruction, and spawn protection with its damage
 * vignette. Me loads the fortwars map with only the local player and ticks once so its controller
 * exists. Each test checks state just before and just after a time threshold, so the tick spans
 * themselves carry the meaning.
 */
using Fortwars;

namespace GameTests;

public class ComponentTests
{
	private static PlayerController Me()
	{
		World.Fresh();
		World.Map( "fortwars" );
		EngineHost.Tick( 0.1f );
		return World.Player( Connection.Local );
	}

	/// <summary>
	/// Distance on the ground plane only, so spawn height doesn't count; a player at (300, 300, 40)
	/// is 0 from aside.
	/// </summary>
	private static float Away( PlayerController player, Vector3 from ) => player.WorldPosition.WithZ( 0 ).Distance( from );

	[Fact]
	public void An_idle_player_is_afk_after_the_threshold_and_respawned_once_until_they_look_around()
	{
		var me = Me();
		var afk = me.Components.Get<AFKChecker>();
		var aside = new Vector3( 300, 300, 0 );
		Input.AnalogLook = new Angles( 0, 90, 0 );
		EngineHost.Tick( 590 );
		me.WorldPosition = aside;
		EngineHost.Tick( 5 );
		Assert.False( afk.IsAFK );
		Assert.True( Away( me, aside ) < 1 );

		// Past the threshold: AFK, and sent back to a spawn point once.
		EngineHost.Tick( 6 );
		Assert.True( afk.IsAFK );
		Assert.True( Away( me, aside ) > 100 );
		// Put back at aside while still AFK, the player stays there, so the respawn is not
		// repeated on later checks.
		me.WorldPosition = aside;
		EngineHost.Tick( 5 );
		Assert.True( afk.IsAFK );
		Assert.True( Away( me, aside ) < 1 );

		// A look below the threshold is no return; a real one is.
		Input.AnalogLook = new Angles( 0, 0.5f, 0 );
		EngineHost.Tick( 0.05f );
		Assert.True( afk.IsAFK );
		// A yaw of 0.5 keeps the player AFK and 5 ends it, so the look threshold lies between
		// those values.
		Input.AnalogLook = new Angles( 0, 5, 0 );
		EngineHost.Tick( 0.05f );
		Assert.False( afk.IsAFK );
	}

	[Fact]
	public void A_zombie_ragdoll_stays_then_fades_out_and_is_destroyed()
	{
		World.Fresh();
		var ragdoll = GameObject.Clone( "prefabs/zombie_ragdoll.prefab" );
		var fade = ragdoll.Components.Get<FadeAfter>();
		var model = ragdoll.Components.Get<ModelRenderer>();

		// 0.1 s before Time the tint is still fully opaque.
		EngineHost.Tick( fade.Time - 0.1f );
		Assert.Equal( 1f, model.Tint.a );
		// Now halfway through FadeTime, so the alpha should sit near 0.5; the 0.4 to 0.6 range
		// allows for tick slack.
		EngineHost.Tick( 0.1f + fade.FadeTime / 2 );
		Assert.InRange( model.Tint.a, 0.4f, 0.6f );
		// 0.1 s past Time plus FadeTime the ragdoll's GameObject is destroyed.
		EngineHost.Tick( fade.FadeTime / 2 + 0.1f );
		Assert.False( ragdoll.IsValid() );
	}

	[Fact]
	public void Spawn_protection_ends_after_its_time_and_the_damage_flash_fades()
	{
		var me = Me();
		var health = me.HealthComponent;
		me.Respawn();
		// Right after Respawn, protection is on, so the 10 damage is ignored and Health stays 100.
		health.TakeDamage( me.GameObject, 10 );
		Assert.True( health.HasSpawnProtection );
		Assert.Equal( 100, health.Health );

		// After 10.1 s protection is gone and the same 10 damage lands, 100 to 90.
		EngineHost.Tick( 10.1f );
		Assert.False( health.HasSpawnProtection );
		health.TakeDamage( me.GameObject, 10 );
		Assert.Equal( 90, health.Health );
		var vignette = Game.ActiveScene.Camera.Components.Get<Vignette>();
		// The hit sets the camera vignette to full red; three seconds later its alpha is below
		// 0.01.
		Assert.Equal( Color.Red, vignette.Color );
		EngineHost.Tick( 3 );
		Assert.True( vignette.Color.a < 0.01f );
	}
}
