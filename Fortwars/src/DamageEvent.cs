using Sandbox;
using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Dispatched by HealthComponent on its own object for every hit it takes.
/// </summary>
public record DamageEvent( int Amount, GameObject Attacker, GameObject Player, Vector3 HitPos, Vector3 Normal ) : IGameEvent;
