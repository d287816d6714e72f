using Sandbox;
using Sandbox.Events;

namespace Fortwars
{
	/// <summary>
	/// Event dispatched when the player death event occurs
	/// </summary>
	/// <param name="Player"></param>
	/// <param name="Attacker"></param>
	public record PlayerDeath( PlayerController Player, GameObject Attacker ) : IGameEvent;

    /// <summary>
    /// Event dispatched when the player damage event occurs
    /// </summary>
    /// <param name="Player"></param>
    /// <param name="DamageEvent"></param>
    public record PlayerDamage( PlayerController Player, DamageEvent DamageEvent ) : IGameEvent;

	/// <summary>
	/// Event dispatched when the player reset event occurs
	/// </summary>
	public record PlayerReset() : IGameEvent;

    /// <summary>
    /// Event dispatched when the player jump event occurs
    /// </summary>
    public record JumpEvent() : IGameEvent;

	/// <summary>
	/// Event dispatched when a player joins
	/// </summary>
	public record OnPlayerJoin() : IGameEvent;
}
