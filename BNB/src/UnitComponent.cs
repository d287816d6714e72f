namespace BNB;

/// <summary>
/// The body shared by players and NPCs: health, where it looks, and movement. It sits on the object
/// whose colliders are its hitboxes.
/// </summary>
public class UnitComponent : Component
{
	[Property] public float SprintScale { get; set; } = 1.5f;
	[Sync] public int Health { get; set; } = 100;
	[Sync] public Ray ViewRay { get; set; }
	public DamageInfo LastDamage { get; private set; }

	/// <summary> The unit dies when its health reaches zero. </summary>
	public bool IsAlive => Health > 0;

	/// <summary>
	/// Lowers health by the damage, not below zero. Refused for no damage, a dead unit, and while the
	/// state is Preparing (no damage before the round).
	/// </summary>
	public bool TryDamage( DamageInfo info )
	{
		if ( info is not { Damage: > 0 } || !IsAlive ) return false;
		if ( State.Current is { IsValid: true, Stage: StateStage.Preparing } ) return false;

		LastDamage = info;
		Health = Math.Max( Health - info.Damage, 0 );
		return true;
	}

	/// <summary> Moves the unit at the wished velocity for this tick, faster when sprinting. A dead unit stays put. </summary>
	public void SimulateMovement( Vector3 wishVelocity, bool sprinting )
	{
		if ( !IsAlive ) return;
		WorldPosition += wishVelocity * (sprinting ? SprintScale : 1f) * Time.Delta;
	}
}
