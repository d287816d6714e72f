/*
 * Deals a flat 100 damage to any health component on the entering object or its parents, enabled
 * or disabled.
 */
namespace Fortwars;

public sealed class DeathTrigger : Component, Component.ITriggerListener
{
	public void OnTriggerEnter( Collider other )
	{
		if ( other.GameObject.Components.TryGet<HealthComponent>( out var health, FindMode.Enabled | FindMode.Disabled | FindMode.InSelf | FindMode.InParent ) )
		{
			health.TakeDamage(GameObject, 100, Vector3.Zero, Vector3.Zero);
		}
	}
}
