/*
 * Gives a component a synced health pool: engine damage arrives through IDamageable, is forwarded
 * to the owner, and is subtracted there, flagging death once before calling subclass hooks.
 */
using Sandbox;

namespace Fortwars;

public abstract class Damageable : Component, IDamageable
{
	
	/// <summary>
	/// Maximum possible health
	/// </summary>
	[Property, DefaultValue( 100f )]
	public float MaxHealth { get; private set; } = 100f;

	/// <summary>
	/// Current health
	/// </summary>
	[Property,Sync, DefaultValue( 100f )]
	public float Health { get; set; } = 100f;

	/// <summary>
	/// True if dead
	/// </summary>
	[Property, Sync, DefaultValue( false )]
	public bool IsDead { get; private set; }

	/// <summary>
	/// Determines invincibility status
	/// </summary>
	[Property, DefaultValue( false )]
	public bool IsInvincible { get; set; }

	void IDamageable.OnDamage(in DamageInfo damage )
	{
		// Only amount, attacker and position are forwarded; other DamageInfo fields are dropped.
		TakeDamage( damage.Damage, damage.Attacker, damage.Position );
	}

	/// <summary>
	/// Applies damage on the owner
	/// </summary>
	[Rpc.Owner]
	private void TakeDamage( float damage, GameObject attacker, Vector3 position )
	{
		if ( IsInvincible )
			return;

		// Rejecting NaN and negative damage stops a hit from raising Health.
		if ( float.IsNaN( damage ) || damage < 0f )
			return;

		Health -= damage;

		// The IsDead check makes OnDeath fire once; later hits still reach OnDamage.
		if ( Health <= 0f && !IsDead )
		{
			Health = 0f;
			IsDead = true;

			OnDeath( attacker, position );
		}

		// On a killing hit, OnDeath runs before OnDamage.
		OnDamage( damage, attacker, position );
	}

	protected virtual void OnDamage( float damage, GameObject attacker, Vector3 position )
	{

	}

	protected virtual void OnDeath( GameObject attacker, Vector3 position )
	{

	}
}
