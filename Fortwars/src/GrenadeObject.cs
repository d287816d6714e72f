/*
 * A thrown explosive with a fuse and an area blast. On the owning side, OnUpdate counts the fuse
 * from Throw, which can be held until the first collision, and calls BlowUp once it reaches
 * CookSpeed seconds. BlowUp spawns the effect through a broadcast RPC and records the blast in
 * GrenadeGameObjectSystem. It then sphere-traces the radius and, for each distinct root object in
 * sight, applies falloff damage, friendly-fire rules and knockback or impulses before destroying
 * the grenade. ApplyRecentExplosionForces later reads those recorded blasts to push ragdolls.
 */
using System;
using System.Linq;
using Fortwars;

public sealed class GrenadeObject : Component, Component.ICollisionListener
{
	[Property, DefaultValue( 500 )] public float ExplosionRadius { get; set; } = 500f;
	[Property] public GameObject ExplosionPrefab { get; set; }
	[Property] public SoundEvent ExplosionSound { get; set; }
	[Property, DefaultValue( 100 )] public int MaxDamage { get; set; } = 100;
	[Property, DefaultValue( 500f )] public float MinForce { get; set; } = 500f;
	[Property, DefaultValue( 2000f )] public float MaxForce { get; set; } = 2000f;

	/// <summary>
	/// Assigning 0 to a TimeSince marks the current time, so Throw then reads the seconds elapsed
	/// since the last reset.
	/// </summary>
	[Sync, DefaultValue( 0 )] public TimeSince Throw { get; set; } = 0f;
	[Sync, DefaultValue( false )] public bool BlownUp { get; set; } = false;
	[Sync] public GameObject Owner { get; set; } = null;
	[Sync, DefaultValue( 0 )] public float CookTime { get; set; } = 0f;
	[Property, DefaultValue( false )] public bool StartCookOnColision { get; set; } = false;
	[Property, DefaultValue( 5f )] public float CookSpeed { get; set; } = 5f;
	[Sync, DefaultValue( true )] public bool CanCook { get; set; } = true;

	[Property, DefaultValue( 8 ), Category( "Explosion LOS" )] public int LOSSamples { get; set; } = 8;
	[Property, DefaultValue( 0.15f ), Category( "Explosion LOS" )] public float LOSSpread { get; set; } = 0.15f;
	
	[Property, DefaultValue( false ), Category( "Explosion LOS" )] public bool LOSDebugDraw { get; set; } = false;

	protected override void OnStart()
	{
		if (IsProxy)
			return;

		// With StartCookOnColision set, the fuse stays off until a collision turns CanCook on.
		CanCook = !StartCookOnColision;
	}

	protected override void OnUpdate()
	{
		// The owner runs the fuse: while cooking, CookTime follows the time since the throw, and
		// the grenade blows up once when it reaches CookSpeed seconds.
		if ( IsProxy || BlownUp || !CanCook )
			return;

		CookTime = Throw;
		if ( CookTime >= CookSpeed )
			BlowUp();
	}

	void Component.ICollisionListener.OnCollisionStart( Collision collision )
	{
		if(StartCookOnColision)
		{
			// Every collision start resets Throw, so each new contact restarts the full fuse while
			// StartCookOnColision is set.
			Throw = 0;
			CanCook = true;
		}
	}

	private void ShowDamageNumber(int damage, Vector3 pos, bool isHeadshot = true)
	{
		var hud = Scene.GetComponentInChildren<HUD>( false, true );
		hud?.damageDisplay?.ShowDamage(damage, pos, isHeadshot);
	}


	/// <summary>
	/// Casts LOSSamples rays from the blast toward the target, each jittered by a random vector
	/// scaled by LOSSpread, and tests only colliders tagged map or fwprop. One unblocked ray is
	/// enough. Without debug drawing it returns at the first clear ray; with drawing it casts every
	/// ray so all can be shown. A LOSSamples of 0 yields false.
	/// </summary>
	private bool HasLineOfSight( Vector3 from, Vector3 targetPosition, float distFromExplosion )
	{
		bool hasAnyClearSample = false;

		// Generate super-sampled rays around the player
		for ( int i = 0; i < LOSSamples; i++ )
		{
			var toPlayer = targetPosition - from;
			var dir = toPlayer.Normal;

			// Add small random offset (LOSSpread in radians, converted to position offset)
			dir += Vector3.Random * LOSSpread;
			var exploRay = new Ray( from, dir );

			// Check if any point hits the player
			var losTrace = Scene.Trace.Ray( exploRay, distFromExplosion )
				.IgnoreGameObjectHierarchy( GameObject )
				.WithAnyTags( "map", "fwprop" )
				.Run();

			if (LOSDebugDraw)
			{
				if ( losTrace.Hit )
				{
					Gizmo.Draw.Color = Color.Red.WithAlpha( 0.8f );
					Gizmo.Draw.Line( from, losTrace.HitPosition );
					Gizmo.Draw.LineSphere( losTrace.HitPosition, 4f, 8 );
				}
				else
				{
					Gizmo.Draw.Color = Color.Green.WithAlpha( 0.8f );
					Gizmo.Draw.Line( from, from + dir * distFromExplosion );
				}
			}

			if ( !losTrace.Hit ) // Found a clear shot
			{
				hasAnyClearSample = true;
				if(!LOSDebugDraw)
					return true;
			}
		}

		if(LOSDebugDraw)
		{
			Gizmo.Draw.Color = hasAnyClearSample ? Color.Green.WithAlpha( 0.8f ) : Color.Red.WithAlpha( 0.8f );
			Gizmo.Draw.LineSphere( targetPosition, 8f, 8 );
		}

		return hasAnyClearSample;
	}


	private void BlowUp()
	{
		BlownUp = true;

		CreateExplosion( ExplosionPrefab, WorldTransform);

		// Recording the blast lets ragdolls spawned after this frame still receive its force
		// through ApplyRecentExplosionForces.
		GameObjectSystem<GrenadeGameObjectSystem>.Current?.AddExplosion( WorldPosition, ExplosionRadius, MaxForce);

		// A sphere swept from and to the same point gathers everything inside the radius, except
		// the grenade's own hierarchy and map-tagged colliders.
		var trace = Scene.Trace.Sphere( ExplosionRadius, WorldPosition, WorldPosition )
			.IgnoreGameObjectHierarchy( GameObject ).WithoutTags("map");

		var sphereTraceResults = trace.RunAll();
		// Reducing hits to distinct roots makes an object with several colliders take damage only
		// once.
		var hitList = sphereTraceResults.Select( x => x.GameObject.Root ).Distinct();

		foreach ( var enemyCheck in hitList )
		{
			if ( !enemyCheck.IsValid() )
				continue;

			// find possible rigidbody
			var targetPos = enemyCheck.WorldPosition;
			if(enemyCheck.Components.TryGet<PlayerController>(out var player, FindMode.EverythingInSelfAndAncestors)) // or other components that represent game characters
			{
				// Players are aimed at 64 units above their root, while other objects use their
				// rigidbody position if one exists, else the root position.
				targetPos = enemyCheck.WorldPosition + Vector3.Up * 64f; // Offset to target chest area
			} else if(enemyCheck?.Parent?.Components.TryGet<PlayerController>(out _) != true) {
				// not a player, try to find rigidbody for better targeting
				if(enemyCheck.Components.TryGet<Rigidbody>(out var rigidbody, FindMode.EverythingInSelfAndDescendants))
				{
					targetPos = rigidbody.WorldPosition;
				}
			}

			var dist = WorldPosition.Distance( targetPos );

			if (!HasLineOfSight(WorldPosition, targetPos, dist))
			{
				continue; // can't see, skip
			}

			// Full damage out to 20% of the radius, falling to 20% at the edge. With MaxDamage 100
			// and radius 500: distance 0 gives 120, clamped to 100; distance 250 gives 70;
			// distance 500 gives 20.
			var damage = MaxDamage * (1.2f - (dist / ExplosionRadius)) ;
			damage = damage.Clamp( 0f, (float) MaxDamage );

			var direction = (targetPos - WorldPosition).Normal;
			var tForce = Math.Clamp( dist / ExplosionRadius, 0f, 1f );
			// Force falls from MaxForce at the centre to MinForce at the edge; at half radius with
			// the defaults it is 1250.
			var scaledForce = MathX.Lerp( MaxForce, MinForce, tForce );

			if ( enemyCheck.Components.TryGet<HealthComponent>( out var health ) )
			{
				var attackerPlayer = Owner?.Components.Get<PlayerController>( FindMode.EverythingInSelfAndAncestors );
				var targetPlayer = enemyCheck.Components.Get<PlayerController>( FindMode.EverythingInSelfAndAncestors );

				// Special-case: if attacker is valid and this object is a PlayerController (LP) belonging to the same attacker
				// apply reduced self damage (bypasses team friendly-fire checks).
				if ( attackerPlayer != null && attackerPlayer.IsValid() && targetPlayer != null && targetPlayer.IsValid() && targetPlayer == attackerPlayer )
				{
					// The owner takes a quarter, truncated by the int cast: 70 becomes 17. No
					// attacker is passed.
					health.TakeDamage( null, (int)(damage * 0.25f) );
					ShowDamageNumber( (int)(damage*0.25f), targetPos );

					// still apply knockback to the owner
					if ( targetPlayer.IsValid() )
						targetPlayer.ApplyExplosionKnockback( direction * 1000f );

					continue;
				}
				else
				{
					// determine friendly fire: attacker player and enemy player
					bool isFriendly = false;
					if ( attackerPlayer != null && attackerPlayer.IsValid()
						&& targetPlayer != null && targetPlayer.IsValid()
						&& attackerPlayer.TeamComponent.IsValid() && targetPlayer.TeamComponent.IsValid()
						&& attackerPlayer.TeamComponent.IsFriendly( targetPlayer.TeamComponent ) )
					{
						isFriendly = true;
					}

					// A friendly target is skipped unless the gamemode reports friendly fire as
					// enabled; a missing gamemode also skips.
					if ( isFriendly && Fortwars.GameSystem.GetGamemode()?.FriendlyFireEnabled() != true )
					{
						// skip dealing damage to friendlies
						continue;
					}

					// The cast truncates, so 70.9 deals 70.
					health.TakeDamage( Owner, (int)damage );
					ShowDamageNumber( (int) damage, targetPos );

					if ( targetPlayer.IsValid() )
						targetPlayer.ApplyExplosionKnockback( direction * 1000f );
				}
			}
			else if ( enemyCheck.Components.TryGet<IDamageable>( out var damageable ) )
			{
				// Objects without a HealthComponent but with an IDamageable get the unrounded
				// float damage.
				damageable.OnDamage( new DamageInfo()
				{
					Attacker = Owner,
					Damage = damage
				} );
			}

			// apply physics impulse
			if ( enemyCheck != null && enemyCheck.Components.Get<PlayerController>( FindMode.EverythingInSelfAndAncestors ).IsValid() == false && enemyCheck.Components.TryGet<Rigidbody>( out var rb, FindMode.EverythingInSelfAndDescendants ) )
			{
				// Only non-player rigidbodies reach here; players were already pushed through
				// ApplyExplosionKnockback. Ownership is taken before pushing the body.
				enemyCheck.Network.TakeOwnership();

				if ( enemyCheck.Tags.Has("ragdoll") )
				{
					// Ragdolls go through a broadcast RPC that spreads the force over their
					// bodies, while other bodies get a local impulse scaled by 100: a force of
					// 1250 becomes 125000.
					ApplyRagdollForce( enemyCheck, direction * scaledForce);
				}
				else if(enemyCheck.Tags.Has("ragdoll") == false)
				{
					var dir = direction * scaledForce * 100f;

					// Log to console (mass/distance included)
					Log.Info( $"[{enemyCheck.Name}] Mass: {rb.Mass}, MassOverride: {rb.MassOverride}, Force: {dir.Length}, ScaledForce: {scaledForce}, Distance: {dist}" );

					rb.ApplyImpulse( dir );
				}
			}
		}

		// The grenade is removed only after every target has been processed.
		GameObject.Destroy();
	}

	/// <summary>
	/// Broadcast, so every client applies the split to its own ragdoll bodies.
	/// </summary>
	[Rpc.Broadcast( NetFlags.Reliable )]
	private void ApplyRagdollForce(GameObject ragdoll, Vector3 force)
	{
		if ( !ragdoll.IsValid() )
			return;

		// compute per-body forces and apply: assume uniform distribution
		if ( ragdoll.Components.TryGet<ModelPhysics>( out var modelPhysics ) )
		{
			if ( modelPhysics.Bodies == null || modelPhysics.Bodies.Count == 0 )
				return;

			foreach ( var body in modelPhysics.Bodies )
			{
				if ( body.Component.IsValid() )
					body.Component.ApplyImpulse( force / modelPhysics.Bodies.Count );
			}
		}
		else if ( ragdoll.Components.TryGet<Rigidbody>( out var rb ) )
		{
			rb.ApplyImpulse( force );
		}
	}


	/// <summary>
	/// Apply impulses from recent grenade explosions in range to every body of the ragdoll.
	/// </summary>
	public static void ApplyRecentExplosionForces( GameObject ragdoll )
	{
		// For each recorded blast, Item1 is the centre, Item2 the radius and Item3 the force.
		// Ragdolls outside the radius are ignored. The force lerps from Item3 at the centre to
		// 1000 at the edge and is applied in full to every body rather than split. With Item3 2000
		// at half radius, each body gets 1500.
		if(ragdoll.Components.TryGet<ModelPhysics>( out var modelPhysics ) == false)
			return;

		var explosions = GameObjectSystem<GrenadeGameObjectSystem>.Current?.RecentExplosions;
		if ( explosions == null || explosions.Count == 0 ) return;

		foreach(var exp in explosions)
		{
			var centerPos = exp.Item1;
			var dist = centerPos.Distance( ragdoll.WorldPosition );

			if ( dist > exp.Item2 )
				continue;

			var dir = (ragdoll.WorldPosition - exp.Item1).Normal;
			var multiplier = 1000f;
			var t = Math.Clamp( dist / exp.Item2, 0f, 1f );
			var force = MathX.Lerp( exp.Item3, multiplier, t );

			foreach(var body in modelPhysics.Bodies)
			{
				var impulse = dir * force;

				body.Component.ApplyImpulse(impulse);
			}
		}
	}

	#region helper
	/// <summary>
	/// Broadcast, so every client spawns the effect prefab and plays the sound locally.
	/// </summary>
	[Rpc.Broadcast( NetFlags.Reliable )]
	public static void CreateExplosion(GameObject explosion, Transform transform)
	{
		if ( explosion.IsValid() )
			explosion.Clone( transform, null, true, null );

		// The sound plays even when the prefab is not valid.
		Sound.Play( ResourceLibrary.Get<SoundEvent>( "sounds/raw audio/magic_explosion_short19.sound" ), transform.Position );
	}
	#endregion
}
