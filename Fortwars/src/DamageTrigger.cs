/*
 * Damages health components that enter this trigger, but only while a game system exists and the
 * round is neither waiting nor ended.
 */
namespace Fortwars;

public sealed class DamageTrigger : Component, Component.ITriggerListener
{
	[Property] public int Damage { get; set; } = 10;
	
	public void OnTriggerEnter( Collider other )
	{
		GameSystem gameSystem = GameSystem.Instance;
		
		if (!gameSystem.IsValid())
			return;
		
		if ( gameSystem.State == GameSystem.GameState.Waiting ||
		     gameSystem.State == GameSystem.GameState.Ended )
		{
			return;
		}
		
		// Looking up from the root lets hits on child colliders still damage the whole object.
		if ( other.GameObject.Root.Components.TryGet<HealthComponent>( out HealthComponent healthComponent, FindMode.EnabledInSelf ) )
		{
			if ( healthComponent.IsDead )
				return;
			
			healthComponent.TakeDamage(GameObject, Damage, WorldPosition, Vector3.Zero);
		}
	}
}
