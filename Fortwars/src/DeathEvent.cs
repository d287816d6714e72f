using Sandbox;
using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Dispatched by HealthComponent on its own object when the health reaches zero.
/// </summary>
public record DeathEvent( GameObject Attacker, GameObject Player, Vector3 HitPos, Vector3 Normal ) : IGameEvent;
