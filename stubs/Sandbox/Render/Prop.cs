// Stand-in for the engine's Prop component: a model with health that breaks (is destroyed) at zero.
namespace Sandbox;

public class Prop : Component, Component.IDamageable
{
	[Property] public Model Model { get; set; }
	/// <summary>Zero means it cannot be broken.</summary>
	[Property] public float Health { get; set; }
	[Property] public Color Tint { get; set; } = Color.White;

	public virtual void OnDamage( in DamageInfo damage )
	{
		if ( Health <= 0 ) return;
		Health -= damage.Damage;
		if ( Health <= 0 ) GameObject.Destroy();
	}
}
