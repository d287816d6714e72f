using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Global event for when a player is damaged.
/// </summary>
/// <param name="Amount">The amount of damage.</param>
/// <param name="Attacker">The attacking object.</param>
/// <param name="Player">The player who got damaged.</param>
/// <param name="HitPos">Position that was hit.</param>
public record GlobalDamageEvent(int Amount, GameObject Attacker, GameObject Player, Vector3 HitPos = default) : IGameEvent;
