/*
 * A networked physics prop that shows its remaining health as a tint, deals impact damage to
 * whatever it hits hard enough, and is removed when the game ends. OnStart caches the Rigidbody,
 * base health and base tint, and freezes the prop outside placement gamemodes. On the owning
 * machine, OnFixedUpdate compares the current health ratio with the last one it sent and
 * broadcasts a new tint when it moves far enough. On collision, the prop's speed is turned into
 * damage, limited by a speed threshold and a cooldown, and sent to the target's HealthComponent
 * or, failing that, its IDamageable.
 */
using Sandbox.Events;
using System;
using System.Linq;

namespace Fortwars;

public sealed class FortwarsProp : Prop, ICollisionListener, IGameEventHandler<OnGameEnd>, IGameEventHandler<OnGameOvertimeBuild>
{

	// * Checks if the prop should be invincible.
	[Sync]
	public bool Invincible { get; set; } = false;

	// * How hard do you have to hit a prop for it to take damage from it.
	[Sync]
	public float CollisionThreshold { get; set; } = 450;

	// * How much the damamge dealt from the prop will be divided by.
	[Sync]
	public int Divisor { get; set; } = 3;

	//Team of the prop
	[Sync]
	public Team OwningTeam { get; set; } = Team.None;

	[Sync]
	public PlayerController OwningPlayer { get; set; }

	[Sync]
	public float DamageCooldownSeconds { get; set; } = 2f;
	/// <summary>
	/// Not synced, so the cooldown is kept separately on each machine that handles the collision.
	/// </summary>
	private float lastDamageTime = 0f;

	// Getter
	private Rigidbody Rigidbody { get; set; }

	// internal prop data
	private float propBaseHealth { get; set; }
	/// <summary>
	/// Set only in OnStart for props tagged "fwprop". OnFixedUpdate returns before using these
	/// values for untagged props.
	/// </summary>
	private Color propBaseColor { get; set; }

	[Sync]
	public float PreviousHealthPercentage { get; set; } = 1f;

	/// <summary>
	/// With 0.05, a drop from 1.0 to 0.96 changes nothing, while a drop to 0.94 broadcasts a tint
	/// and stores 0.94 as the new reference.
	/// </summary>
	[Sync]
	public float HealthUpdateThreshold { get; set; } = 0.05f;

	protected override void OnFixedUpdate()
	{
		if ( !Tags.Has( "fwprop" ) ) return;

		// Only the network owner computes and broadcasts the tint, so a change is sent once rather
		// than by every client.
		if ( IsProxy )
			return;
		// how much health does this prop have proportionally?
		float healthPercentage = Health / propBaseHealth;


		// * Cool logic to change entity's color depending on its health
		// * Also added threshold so a tint change doesnt happen twice
		if ( MathF.Abs( healthPercentage - PreviousHealthPercentage ) > HealthUpdateThreshold )
		{
			// A ratio of 0.5 gives a colour halfway between black and the base tint.
			Color newColor = Color.Lerp( Color.Black, propBaseColor, healthPercentage );
			TintChange( newColor );

			PreviousHealthPercentage = healthPercentage;
		}

		// * Freezes props made with fwprop on the host while no one owns them
		// * This enables prop physics for things like ease of building props
		// * while making sure that no one can pull out the supports of a tower.
		if ( Network.Owner is null && Rigidbody.IsValid() )
		{
			if ( Rigidbody.GameObject.Tags.Has( "fwprop" ) )
				Rigidbody.MotionEnabled = false;
			else
				Rigidbody.MotionEnabled = true;
		}
	}

	/// <summary>
	/// Damage is always attributed to the owning player's GameObject, or to the prop itself when no
	/// player owns it.
	/// </summary>
	public void OnCollisionStart( Collision other )
	{

		// If the prop is kinematic or doesnt have a rigidbody attached
		// or it has a "grabbedgrav" tag, we skip out on this process
		if ( !Rigidbody.IsValid() || GameObject.Tags.Has( "grabbedgrav" ) ) return;

		// check if penetration threshold is exceeded
		float velocity = Rigidbody.Velocity.Length;
		// For example, a speed of 600 passes the default threshold of 450, while 400 is ignored.
		if ( velocity < CollisionThreshold ) return;

		// retrieve game object that we hit
		GameObject otherObj = other.Other.GameObject?.Root;
		if ( otherObj?.Components == null ) return;

			// "Damageability" cool down
			if ( Time.Now - lastDamageTime < DamageCooldownSeconds )
			{
				return;
			}

			
			// Integer truncation: a speed of 500 with divisor 3 gives 166.
			int damageAmount = (int)( velocity / Divisor );

			// Assigns a player as the owner
			GameObject ownerPlayer = OwningPlayer?.GameObject ?? GameObject;

			// Can be damaged by a player
			if ( otherObj.Components.TryGet<HealthComponent>( out var health ) )
			{
				// Team protection does not apply in the sandbox gamemode, so there a prop can hurt
				// its own owner and team.
				if ( GameSystem.GetGameSystem()?.CurrentGamemode is not SandboxGamemode && ShouldPreventTeamDamage( otherObj ) )
				{
					return;
				}

				health.TakeDamage( ownerPlayer, damageAmount, WorldPosition, Vector3.Zero );
				// The cooldown restarts only when damage is actually applied. Hits that are
				// rejected do not extend it.
				lastDamageTime = Time.Now;
				return;

			}
			// Can be damaged by another game system with an IDamageable
			if ( otherObj.Components.TryGet<IDamageable>( out var damageable ) )
			{
				var info = new DamageInfo( damageAmount, ownerPlayer, otherObj );

				damageable.OnDamage( ref info );
				lastDamageTime = Time.Now;
				return;
			}
	}
	
	/// <summary>
	/// Returns true when the target is the owning player or both players share a team. It returns
	/// false when either player lacks a TeamComponent, because a null team fails the HasValue
	/// check.
	/// </summary>
	private bool ShouldPreventTeamDamage( GameObject targetRoot )
	{
		var targetPlayer = targetRoot.Components.Get<PlayerController>();
		if ( targetPlayer.IsValid() && targetPlayer == OwningPlayer )
			return true;

		if ( OwningPlayer.IsValid() && targetPlayer.IsValid() )
		{
			var teamA = OwningPlayer.GameObject.Components.Get<TeamComponent>()?.Team;
			var teamB = targetPlayer.GameObject.Components.Get<TeamComponent>()?.Team;

			return teamA.HasValue && teamA == teamB;
		}

		return false;
	}



	protected override void OnStart()
	{
		Rigidbody = GetOrAddComponent<Rigidbody>();

		// Makes props significantly more durable, but takes a far more
		// significant impact/collision hit to take damage in return.
		if ( Rigidbody.IsValid() )
			Rigidbody.EnableImpactDamage = false;


		var currentGamemode = GameSystem.GetGameSystem()?.CurrentGamemode;
		// In placement modes the prop keeps its physics, while in other modes it starts frozen.
		bool placementMode = currentGamemode is SandboxGamemode || currentGamemode is ZombieSurvival;

		// * Gives physics to all untagged props with a rigidbody.
		// * This is done because by default spawning in any prop
		// * just makes them frozen, unable to grab without an "unfreeze"
		// * tool. This also introduces a lot of jank to property spawning.
		// Don't execute this in Fortwars.
		if ( !placementMode && Rigidbody.IsValid() )
		{
			Rigidbody.MotionEnabled = false;
		}

		// * Transfer ownership to a player and set base variables.
		if ( Tags.Has( "fwprop" ) )
		{
			propBaseHealth = Health;
			propBaseColor = Tint;
		}

		// * Set owner transfer if on server
		if ( Networking.IsHost )
			Network.SetOwnerTransfer( OwnerTransfer.Takeover );

		// * Name gameobject based on model name
		GameObject.Name = "Fortwars Prop: " + (Model?.Name ?? null);
	}

	void IGameEventHandler<OnGameEnd>.OnGameEvent( OnGameEnd eventArgs )
	{
		// Every prop handles this event, so all props except invincible ones disappear at game
		// end.
		DestroyProp();
	}

	void IGameEventHandler<OnGameOvertimeBuild>.OnGameEvent( OnGameOvertimeBuild eventArgs )
	{
		// Useless now. I have not determined a proper way
		// to create a nicer overtime ending yet.
	}

	/// <summary>
	/// Broadcast runs this on every client, and each one checks Invincible before destroying the
	/// object.
	/// </summary>
	[Broadcast]
	public void DestroyProp()
	{
		if ( Invincible ) return;
		GameObject.Destroy();
	}

	/*
		As it stands right now, when a prop gets damaged, this tint change gets
		networked. This results in all clients to update the tint of the prop if
		the prop's health is more than 5% since the last update.
		NOTE: Post Update Notes: It used to do this, but not anymore, which is why we
		use a broadcast here. The tint will update properly for everyone, and then,
		limit the frequency of the change by using the DamageCooldown to not make
		it wayyy too damn spammy.
	*/
	[Broadcast]
	public void TintChange( Color newColor )
	{
		if ( !GameObject.IsValid() ) return;

		// The tint is set on the prop, then copied to every ModelRenderer on the same GameObject
		// so all rendered parts match.
		Tint = newColor;
		foreach ( var child in Components.GetAll<ModelRenderer>() )
		{
			child.Tint = Tint;
		}
	}

	public void SetOwningTeam( Team team )
	{
		OwningTeam = team;
	}

	public void SetOwningPlayer( PlayerController player )
	{
		OwningPlayer = player;
	}

	protected override void OnDestroy()
	{
	}
}
