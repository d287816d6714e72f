/*
 * Runs a gun for its owning client only. Each frame it reads aim, reload and fire input. Aiming
 * also sets the shared Aimbob.Instance FOV target, and OnDisabled puts that target back to 1. A
 * shot spends ammo, restarts the delay timer, ends spawn protection, kicks recoil and plays the
 * sound. It then either hands off to Launch, which clones ProjectilePrefab, or traces a ray from
 * the eye and damages the root of what it hits through HealthComponent or IDamageable.
 */
namespace Fortwars;

/// <summary>
/// A gun: attack1 fires while ammo allows, reload refills, attack2 held aims. It either traces
/// from the owner's eye and damages what it hits, or launches ProjectilePrefab.
/// </summary>
public sealed class Weapon : Item
{
	[Property] public int Damage { get; set; } = 20;
	[Property] public float Range { get; set; } = 5000f;
	/// <summary>
	/// Seconds between shots.
	/// </summary>
	[Property] public float FireDelay { get; set; } = 0.2f;
	[Property] public bool Automatic { get; set; }
	[Property] public float Spread { get; set; } = 0.02f;
	[Property] public float AimSpread { get; set; } = 0.005f;
	/// <summary>
	/// Field of view multiplier while aiming.
	/// </summary>
	[Property] public float AimFOV { get; set; } = 0.8f;
	/// <summary>
	/// Pitch kick, then yaw and roll ranges, for Aimbob.RecoilFire.
	/// </summary>
	[Property] public Vector3 Recoil { get; set; } = new Vector3( -2f, 1f, 0f );
	[Property] public GameObject ProjectilePrefab { get; set; }
	[Property] public float ProjectileSpeed { get; set; } = 1500f;
	[Property] public SoundEvent ShootSound { get; set; }

	public bool IsAiming { get; private set; }
	/// <summary>
	/// The timer starts at 10 seconds, so the first shot is not held back by FireDelay.
	/// </summary>
	private TimeSince _lastFired = 10f;

	public float GetCurrentSpread() => IsAiming ? AimSpread : Spread;

	protected override void OnUpdate()
	{
		// Networked copies owned by someone else read no input and never fire.
		if ( IsProxy ) return;
		var owner = Owner;
		if ( !owner.IsValid() ) return;

		IsAiming = Input.Down( "attack2" );
		if ( Aimbob.Instance.IsValid() )
			Aimbob.Instance.FOVMultTarget = IsAiming ? AimFOV : 1f;

		if ( Input.Pressed( "reload" ) )
			Ammo = MaxAmmo;

		// Automatic guns fire on every frame the button is held, and others only on the frame it
		// is pressed. Either way, shots are at least FireDelay apart: 0.1 gives at most ten per
		// second.
		if ( (Automatic ? Input.Down( "attack1" ) : Input.Pressed( "attack1" )) && _lastFired >= FireDelay )
			Fire( owner );
	}

	protected override void OnDisabled()
	{
		IsAiming = false;
		if ( !IsProxy && Aimbob.Instance.IsValid() )
			Aimbob.Instance.FOVMultTarget = 1f;
	}

	private void Fire( PlayerController owner )
	{
		if ( UsesAmmo )
		{
			// An empty gun returns before the timer is reset. It can therefore fire again on the
			// first frame after a reload.
			if ( Ammo <= 0 ) return;
			Ammo--;
		}
		_lastFired = 0;

		// Shooting ends the shooter's spawn protection.
		owner.HealthComponent?.BreakSpawnProtection();
		if ( Aimbob.Instance.IsValid() )
			Aimbob.Instance.RecoilFire( Recoil );
		if ( ShootSound != null )
			Sound.Play( ShootSound, WorldPosition );

		var origin = owner.Eye.WorldPosition;
		// A random offset scaled by the current spread is added to the unit forward vector and
		// then renormalised. With the defaults, aiming narrows it from 0.02 to 0.005.
		var forward = (owner.EyeAngles.Forward + Vector3.Random * GetCurrentSpread()).Normal;

		if ( ProjectilePrefab.IsValid() )
		{
			Launch( owner, origin, forward );
			return;
		}

		var tr = Scene.Trace.Ray( origin, origin + forward * Range )
			.IgnoreGameObjectHierarchy( owner.GameObject )
			.WithoutTags( "respawning" )
			.Run();
		if ( !tr.Hit || !tr.GameObject.IsValid() ) return;

		// Damage goes to the root object, so a hit on a child collider still reaches the player's
		// HealthComponent.
		var target = tr.GameObject.Root;
		if ( target.Components.TryGet<HealthComponent>( out var health ) )
		{
			// Friendlies are spared unless the gamemode turns friendly fire on.
			var victim = target.Components.Get<PlayerController>();
			// A gamemode that returns false, or no gamemode at all, both count as friendly fire
			// off, because the test is != true.
			if ( victim.IsValid() && owner.TeamComponent.IsValid() && victim.TeamComponent.IsValid()
				&& owner.TeamComponent.IsFriendly( victim.TeamComponent )
				&& GameSystem.GetGamemode()?.FriendlyFireEnabled() != true )
				return;

			health.TakeDamage( owner.GameObject, Damage, tr.HitPosition, tr.Normal );
		}
		else if ( target.Components.TryGet<IDamageable>( out var damageable ) )
		{
			damageable.OnDamage( new DamageInfo() { Attacker = owner.GameObject, Damage = Damage } );
		}
		else return;

		// This runs only when one of the two damage paths ran. A hit on anything else returned
		// earlier, with no hit marker or damage number.
		Scene.GetComponentInChildren<CustomCrosshair>()?.HitMarker();
		Scene.GetComponentInChildren<HUD>()?.damageDisplay?.ShowDamage( Damage, tr.HitPosition );
	}

	private void Launch( PlayerController owner, Vector3 origin, Vector3 forward )
	{
		// The projectile appears 32 units ahead of the eye along the spread direction and faces
		// that way. Owner, gunner and velocity are set before NetworkSpawn, so the spawned copy
		// carries them.
		var projectile = ProjectilePrefab.Clone( new Transform( origin + forward * 32f, Rotation.LookAt( forward ) ) );

		if ( projectile.Components.TryGet<GrenadeObject>( out var grenade ) )
			grenade.Owner = owner.GameObject;
		if ( projectile.Components.TryGet<GuidedProjectile>( out var guided ) )
			guided.Gunner = owner.GameObject;
		if ( projectile.Components.TryGet<Rigidbody>( out var rb ) )
			rb.Velocity = forward * ProjectileSpeed;

		projectile.NetworkSpawn();
	}
}
