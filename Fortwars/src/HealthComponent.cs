/*
 * Keeps a networked hit-point pool with death, invulnerability and timed spawn protection. Damage
 * and spawn-protection calls run on the owner. Damage clamps Health at zero, marks death,
 * dispatches death and then damage events to this GameObject, jolts the player's view and flashes
 * a camera vignette red. OnUpdate fades that flash and ends spawn protection after its duration.
 * ResetHealth refills every copy, and the kill command deals the local player's whole current
 * health.
 */
using System.Linq;
using Sandbox;
using Sandbox.Events;

namespace Fortwars;

public sealed class HealthComponent : Component, Component.IFixedUpdateSubscriber
{
	[Property, DefaultValue( 100 )] public int MaxHealth { get; set; } = 100;
	[Property, Sync, DefaultValue( 100 )] public int Health { get; set; } = 100;

	[Property, Sync, DefaultValue( false )] public bool IsDead { get; set; }
	[Property] private Vignette _vignette { get; set; }
	
	[Property, Sync, DefaultValue( false )]
	public bool Invulnerable { get; set; }

	/// <summary>
	/// Looked up on every access; any PlayerGod component found here makes TakeDamage return before
	/// touching Health.
	/// </summary>
	public PlayerGod GodMode => GetComponents<PlayerGod>( false ).FirstOrDefault();
	
	[Sync, DefaultValue( false )]
	public bool HasSpawnProtection { get; private set; }
	
	private RealTimeSince _spawnProtectionStart;
	private float _spawnProtectionDuration;
	
	[Rpc.Owner( NetFlags.Reliable )]
	public void GiveSpawnProtection( float duration = 10.0f )
	{
		Invulnerable = true;
		HasSpawnProtection = true;
		
		// Assigning zero restarts the RealTimeSince clock, so OnUpdate measures seconds since this
		// call against the duration.
		_spawnProtectionStart = 0f;
		_spawnProtectionDuration = duration;
	}

	[Rpc.Owner( NetFlags.Reliable )]
	public void BreakSpawnProtection()
	{
		// Returning here keeps an Invulnerable flag that was set without spawn protection.
		if(!HasSpawnProtection) return;
		
		Invulnerable = false;
		HasSpawnProtection = false;
		
	}
	
	[Rpc.Owner( NetFlags.Reliable )]
	public void TakeDamage( GameObject Attacker, int damage = 1, Vector3 HitPos = new Vector3(), Vector3 normal = new Vector3() )
	{
		if ( IsDead || Invulnerable ) return;
		if ( GodMode.IsValid() ) return;
		var player = Components.Get<PlayerController>();

		// Clamps at zero: Health 30 and damage 45 gives 0, not -15, and the death branch below
		// then fires.
		if ( Health - damage <= 0 )
		{
			Health = 0;
		}
		else
		{
			Health = Health - damage;
		}

		if ( Health <= 0 )
		{
			IsDead = true;
			// Death is dispatched before the DamageEvent, so listeners see the death first.
			GameEvent.Dispatch( GameObject, new DeathEvent( Attacker, GameObject, HitPos, normal ) );
		}

		GameEvent.Dispatch( GameObject, new DamageEvent( damage, Attacker, GameObject, HitPos, normal ) );

		// Each of pitch and yaw shifts by damage/10 degrees with a random sign; damage 10 moves
		// each by ±1.
		if ( player.IsValid() ) player.EyeAngles = player.EyeAngles + new Angles( Game.Random.Float() < 0.5f? -1f * damage / 10 : 1f * damage / 10, Game.Random.Float() < 0.5f ? -1f * damage / 10 : 1f * damage / 10, 0 );

		// Zero or negative damage gives no red flash.
		if ( _vignette.IsValid() && damage >= 1 ) _vignette.Color = Color.Red;
	}

	[Button("")]
	public void TestDamage()
	{
		TakeDamage(GameObject, 10 );
	}

	[Rpc.Broadcast( NetFlags.Reliable )]
	public void BroadcastGlobalDamageEvent( int Amount, GameObject Attacker, GameObject Player )
	{
		GameEvent.Dispatch( Scene, new GlobalDamageEvent( Amount, Attacker, Player, new Vector3() ) );
	}

	[Rpc.Broadcast( NetFlags.Reliable )]
	public void ResetHealth()
	{
		Health = MaxHealth;
		IsDead = false;
	}

	protected override void OnStart()
	{
		if ( IsProxy ) return;
		// Only the owning client adds the vignette to the scene camera.
		_vignette = Scene.Camera.AddComponent<Vignette>();
		_vignette.Intensity = 0.35f;
		_vignette.Color = Color.Transparent;
	}

	protected override void OnUpdate()
	{
		// Ended where GiveSpawnProtection ran, which for another connection's player is this process.
		if ( HasSpawnProtection && _spawnProtectionStart > _spawnProtectionDuration ) BreakSpawnProtection();
		if ( IsProxy ) return;
		// The red damage flash fades back to clear.
		if ( _vignette.IsValid() ) _vignette.Color = Color.Lerp( _vignette.Color, Color.Transparent, Time.Delta * 2f );
	}

	[ConCmd( "kill" )]
	public static void Kill()
	{
		var player = Fortwars.PlayerController.Local;

		if ( player.IsValid() && player.HealthComponent.IsValid() )
		{
			// Dealing exactly the current Health drives it to zero, but invulnerability or god
			// mode still block it.
			player.HealthComponent.TakeDamage( player.GameObject, player.HealthComponent.Health,
				player.WorldPosition );
		}
	}
}
