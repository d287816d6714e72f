/*
 * Runs a networked NPC's AI on the host. Each update it switches between wandering and chasing
 * based on the distance to the nearest PlayerController, steers a NavMeshAgent, and deals melee
 * damage on a cooldown. Movement state is synced so clients can animate without running the logic,
 * while attack animation and sounds go out as broadcast RPCs. On death the owner may spawn a
 * secondary NPC. A ragdoll is then created, either as one networked object or locally on every
 * client depending on the gamemode, and the NPC destroys itself.
 */
using Sandbox;
using Sandbox.Citizen;
using System;
using System.Linq;

namespace Fortwars
{
	public sealed class NPC : Damageable
	{
		[Sync] public Vector3 Destination { get; set; }
		[Property] public NavMeshAgent Agent { get; set; }
		[Sync][DefaultValue(false)] public bool IsMoving { get; set; }
		[Sync][DefaultValue(false)] public bool WishMove { get; set; }
		[Property] public CitizenAnimationHelper AnimationHelper { get; set; }
		[Sync][Property][DefaultValue(false)] public bool ShouldStop { get; set; }
		[Property][DefaultValue(CitizenAnimationHelper.HoldTypes.None)] public CitizenAnimationHelper.HoldTypes HoldType { get; set; } = CitizenAnimationHelper.HoldTypes.None;
		[Sync] public Vector3 Velocity { get; set; }
		[Sync] public Vector3 WishVelocity { get; set; }

		[Property][DefaultValue(NPCBehavior.Wander)] public NPCBehavior Behavior { get; set; } = NPCBehavior.Wander;
		[Property][DefaultValue(500f)] public float ChaseDistance { get; set; } = 500f;
		[Property][DefaultValue(100f)] public float AttackDistance { get; set; } = 100f;
		[Property][DefaultValue(150f)] public float WanderSpeed { get; set; } = 150f;
		[Property][DefaultValue(300f)] public float ChaseSpeed { get; set; } = 300f;
		/// <summary>
		/// With the defaults, the chase range after a hit is 500 * 2 = 1000 units until
		/// timeSinceDamage passes 5 seconds.
		/// </summary>
		[Property][DefaultValue(2f)] public float BaseChaseDistanceMultiplier { get; set; } = 2f;
		[Property][DefaultValue(3f)] public float WanderUpdateInterval { get; set; } = 3f;

		[Property][DefaultValue(30)] public int AttackDamage { get; set; } = 30;
		/// <summary>
		/// This is the number of seconds between hits, checked against lastFired, not hits per
		/// second; the default of 2 allows at most one hit every 2 seconds.
		/// </summary>
		[Property][DefaultValue(2f)] public float AttackFireRate { get; set; } = 2f;
		[Property][DefaultValue(100f)] public float AttackLength { get; set; } = 100f;

		[Property][Feature("Sounds")] public SoundPointComponent ZombieSound { get; set; }

		[Property, Category("Ragdoll")] public GameObject Ragdoll { get; set; }
		[Property, Category("Secondary NPC")] public GameObject SecondaryNPC { get; set; }
		[Property, Category("Secondary NPC"), DefaultValue(0f)] public float SecondaryNPCSpawnHeight { get; set; } = 0f;
		[Property, Category("Debug"), DefaultValue(false)] public bool ShowDebugVisuals { get; set; } = false;

		[DefaultValue(0)] public TimeSince timeSinceDamage { get; set; } = 0f;
		/// <summary>
		/// FirstOrDefault returns null when no player is in range, and IsValid on null is false, so
		/// this answers whether any player is closer than distance.
		/// </summary>
		public bool NearPlayer(float distance)
		{
			return Scene.GetAllComponents<PlayerController>().FirstOrDefault(x => x.WorldPosition.Distance(WorldPosition) < distance).IsValid();
		}
		/// <summary>
		/// Destination is stored even when steering is blocked, so AtDestination always measures
		/// against the latest requested target.
		/// </summary>
		public void MoveTo(Vector3 des)
		{
			if (IsDead) return;

			Destination = des;
			if (!Agent.IsValid() || ShouldStop) return;

			Agent.MoveTo(Destination);
			IsMoving = true;
			WishMove = true;
		}

		/// <summary>
		/// Every machine receives the broadcast, but only the host changes state; clients return at
		/// once.
		/// </summary>
		[Rpc.Broadcast]
		public void ClearDestination()
		{
			if (!Networking.IsHost) return;

			Destination = Vector3.Zero;
			IsMoving = false;
			WishMove = false;
			if (!Agent.IsValid()) return;
			Agent.Stop();
		}
		public void MoveToPlayer()
		{
			if (!Agent.IsValid() || IsDead) return;

			var player = NearestPlayer();
			// This is checked against the previous Destination before MoveTo replaces it, so
			// within 50 units of the last target the agent is not given a new order that frame.
			if (AtDestination()) ShouldStop = true;
			else ShouldStop = false;
			if (player.IsValid()) MoveTo(player.WorldPosition);
		}

		[DefaultValue(0)] public float nextIdleSoundTime { get; set; }

		/// <summary>
		/// Returns null when the scene has no players, which is why callers check IsValid.
		/// </summary>
		public PlayerController NearestPlayer()
		{
			return Scene.GetAllComponents<PlayerController>()
				.OrderBy(x => x.WorldPosition.Distance(WorldPosition))
				.FirstOrDefault();
		}

		/// <summary>
		/// Measures from the agent's position, not the NPC's WorldPosition, and reports false when
		/// there is no agent.
		/// </summary>
		public bool AtDestination(float buffer = 50f)
		{
			if (!Agent.IsValid()) return false;

			return Agent.WorldPosition.Distance(Destination) < buffer;
		}

		[DefaultValue(0)] public TimeSince lastFired { get; set; } = 0f;
		[DefaultValue(0)] public TimeSince lastWanderUpdate { get; set; } = 0f;
		[DefaultValue(0)] public TimeSince lastIdleSound { get; set; } = 0f;

		protected override void OnStart()
		{
			base.OnStart();
			Tags.Add("npc");
			nextIdleSoundTime = Game.Random.Float(10f, 20f);
		}

		protected override void OnUpdate()
		{
			// The host drives every NPC; clients only see the synced state.
			if (!Networking.IsHost || IsDead) return;

			// Taking damage widens the chase range for a few seconds.
			var chaseDistance = timeSinceDamage < 5f ? ChaseDistance * BaseChaseDistanceMultiplier : ChaseDistance;
			// Idle is sticky: an NPC set to Idle is never re-evaluated, while the others are
			// reassigned every frame.
			if (Behavior != NPCBehavior.Idle)
				Behavior = NearPlayer(chaseDistance) ? NPCBehavior.ChasePlayer : NPCBehavior.Wander;

			if (Behavior == NPCBehavior.Wander && lastWanderUpdate > WanderUpdateInterval)
			{
				lastWanderUpdate = 0f;
				// The search radius is roughly how far the NPC can walk before the next pick: 150
				// * 3 = 450 units with the defaults. If no point is found, the current route is
				// kept.
				var point = Scene.NavMesh.GetRandomPoint(WorldPosition, WanderSpeed * WanderUpdateInterval);
				if (point.HasValue) MoveTo(point.Value);
			}
			else if (Behavior == NPCBehavior.ChasePlayer)
			{
				MoveToPlayer();
				var player = NearestPlayer();
				// Distance is measured from the NPC to the same nearest player, with a default
				// reach of 100 units.
				if (player.IsValid() && player.WorldPosition.Distance(WorldPosition) < AttackDistance && lastFired > AttackFireRate)
				{
					lastFired = 0f;
					BroadcastAttack();
					BroadcastAttackSound();
					// The damage itself is applied only here on the host, after clients are told
					// to play the attack.
					player.HealthComponent?.TakeDamage(GameObject, AttackDamage, player.WorldPosition);
				}
			}

			// The idle sound reuses the attack sound broadcast, and the wait is rerolled between
			// 10 and 20 seconds each time.
			if (lastIdleSound > nextIdleSoundTime)
			{
				lastIdleSound = 0f;
				nextIdleSoundTime = Game.Random.Float(10f, 20f);
				BroadcastAttackSound();
			}

			if (!Agent.IsValid()) return;
			// Speed is set after this frame's behavior is decided, so a switch to chasing speeds
			// up the NPC on the same frame.
			Agent.MaxSpeed = Behavior == NPCBehavior.ChasePlayer ? ChaseSpeed : WanderSpeed;
			Velocity = Agent.Velocity;
			WishVelocity = Agent.WishVelocity;
			// This replaces the flag MoveTo set with the measured speed, so it drops to false once
			// the agent actually halts.
			IsMoving = Velocity.Length > 1f;
		}

		[Rpc.Broadcast]
		public void BroadcastAttack()
		{
			if (AnimationHelper != null && AnimationHelper.Target.IsValid())
				AnimationHelper.Target.Set("b_attack", true);
		}

		[Rpc.Broadcast]
		public void BroadcastAttackSound()
		{
			if (!ZombieSound.IsValid()) return;
			ZombieSound.StartSound();
		}
		
		[Rpc.Broadcast]
		public void BroadcastRestart()
		{
			// Only the host acts: it clears the route and lifts ShouldStop so MoveTo can steer
			// again.
			if (Networking.IsHost && !IsDead)
			{
				ClearDestination();
				ShouldStop = false;
			}
		}
		
		/// <summary>
		/// A single ragdoll is created and network-spawned for everyone. It starts in the NPC's
		/// current pose, and the synced velocity is added to each physics body so it keeps its
		/// momentum.
		/// </summary>
		public void SpawnRagdollNetworked()
		{
			if (!Ragdoll.IsValid()) return;
			
			var ragdollObj = Ragdoll.Clone(WorldTransform);
			ragdollObj.Tags.Add("ragdoll");
			ragdollObj.Tags.Add("npc_ragdoll");
			
			// Copy bone transforms from animation helper if available
			if (AnimationHelper.IsValid() && AnimationHelper.Target.IsValid() && ragdollObj.Components.TryGet<ModelPhysics>(out var modelPhysics))
			{
				modelPhysics.CopyBonesFrom(AnimationHelper.Target, true);
				
				// Apply velocity to all bodies
				foreach (var body in modelPhysics.Bodies)
				{
					body.Component.Velocity += Velocity;
				}
			}
			
			ragdollObj.NetworkSpawn();
			ApplyExplosionForcesToNPCRagdoll(ragdollObj);
		}
		
		[Rpc.Broadcast]
		public void ApplyExplosionForcesToNPCRagdoll(GameObject ragdoll)
		{
			GrenadeObject.ApplyRecentExplosionForces(ragdoll);
		}
		
		/// <summary>
		/// Each client clones its own local, non-networked ragdoll at the transform the caller
		/// passed.
		/// </summary>
		[Rpc.Broadcast]
		public void SpawnRagdollBroadcast(Transform transform)
		{
			if (!Ragdoll.IsValid()) return;

			var ragdollObj = Ragdoll.Clone(transform);
			ragdollObj.Tags.Add("ragdoll");
			ragdollObj.Tags.Add("npc_ragdoll");

			// Copy bone transforms from animation helper if available
			if (AnimationHelper.IsValid() && AnimationHelper.Target.IsValid() && ragdollObj.Components.TryGet<ModelPhysics>(out var modelPhysics))
			{
				modelPhysics.CopyBonesFrom(AnimationHelper.Target, true);
			}
			
			GrenadeObject.ApplyRecentExplosionForces(ragdollObj);
		}
		
		protected override void OnDeath(GameObject attacker, Vector3 position)
		{
			// Only the owner records the stat and spawns the secondary NPC, so each happens once.
			// The stat counts only when the attacker or its parent has a PlayerController and this
			// NPC is tagged "zombie".
			if (!IsProxy)
			{
				// Increment stat for zombies killed (only for zombie NPCs)
				if (attacker.IsValid() && attacker.Components.TryGet<PlayerController>(out var player, FindMode.Enabled | FindMode.Disabled | FindMode.InSelf | FindMode.InParent) && Tags.Has("zombie"))
				{
					player.IncrementStat("zombies_killed");
				}

				if (SecondaryNPC.IsValid())
				{
					// The secondary NPC spawns straight above the body by SecondaryNPCSpawnHeight
					// and keeps the NPC's rotation.
					Vector3 spawnPos = WorldPosition + Vector3.Up * SecondaryNPCSpawnHeight;
					var transform = new Transform(spawnPos, WorldRotation);
					var instance = SecondaryNPC.Clone(transform);
					instance.NetworkSpawn();
				}
			}
			
			// Reached through TakeDamage, an owner RPC, so this runs once; ClearDestination acts only on the host.
			ClearDestination();
			var currentGamemode = GameSystem.GetGamemode();
			if (currentGamemode?.SpawnNetworkedRagdolls == true)
			{
				SpawnRagdollNetworked();
			}
			else
			{
				SpawnRagdollBroadcast(WorldTransform);
			}
			
			// Only the first enabled collider found on this object or its descendants is destroyed
			// before the whole object goes.
			if (Components.TryGet<Collider>(out var collider, FindMode.EnabledInSelf | FindMode.InDescendants)) collider.Destroy();
			GameObject.Destroy();
		}

		protected override void OnDamage(float damage, GameObject attacker, Vector3 position)
		{
			// Invincible NPCs skip the base damage handling and the timer reset, so their chase
			// range does not widen.
			if (IsInvincible) return;
			base.OnDamage(damage, attacker, position);
			timeSinceDamage = 0f;
		}
		
		public enum NPCBehavior { Idle, Wander, ChasePlayer }
	}
}
