// Stand-in for the engine's rigid body, physics body handle, collision data and damage info.
namespace Sandbox;

public class Rigidbody : Component
{
	[Property] public bool MotionEnabled { get; set; } = true;
	[Property] public bool Gravity { get; set; } = true;
	[Property] public float GravityScale { get; set; } = 1;
	[Property] public bool EnableImpactDamage { get; set; } = true;
	/// <summary>Used as the mass when above zero.</summary>
	[Property] public float MassOverride { get; set; }
	public float Mass => MassOverride > 0 ? MassOverride : 100;
	public Vector3 Velocity { get; set; }

	public void ApplyImpulse( Vector3 impulse ) => Velocity += impulse / Mass;
	public void ApplyImpulseAt( Vector3 position, Vector3 impulse ) => ApplyImpulse( impulse );

	/// <summary>Pairs (own collider, other collider) in contact since the last step.</summary>
	internal HashSet<(Collider Self, Collider Other)> Contacts { get; } = new();
}

/// <summary>The physics body behind a collider: its Rigidbody when it has one, else a static body.</summary>
public class PhysicsBody
{
	public Collider Collider { get; init; }
	public Rigidbody Component => Collider?.Rigidbody;
	public float Mass => Component?.Mass ?? 0;

	public void ApplyImpulseAt( Vector3 position, Vector3 impulse ) => Component?.ApplyImpulseAt( position, impulse );
}

/// <summary>One side of a collision.</summary>
public struct CollisionSource
{
	public Collider Collider;
	public PhysicsBody Body;
	public GameObject GameObject => Collider?.GameObject;
}

public struct CollisionContact
{
	public Vector3 Point;
	/// <summary>Unit normal pointing from this object toward the other.</summary>
	public Vector3 Normal;
	/// <summary>Velocity of the other object relative to this one.</summary>
	public Vector3 Speed;
}

public struct Collision
{
	public CollisionSource Self;
	public CollisionSource Other;
	public CollisionContact Contact;
}

public struct CollisionStop
{
	public CollisionSource Self;
	public CollisionSource Other;
}

public class DamageInfo
{
	public DamageInfo() { }
	public DamageInfo( float damage, GameObject attacker, GameObject weapon ) { Damage = damage; Attacker = attacker; Weapon = weapon; }

	public float Damage { get; set; }
	public GameObject Attacker { get; set; }
	public GameObject Weapon { get; set; }
	public Vector3 Position { get; set; }
}
