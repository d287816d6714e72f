using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Throwing an object
/// </summary>
/// <param name="player"></param>
public record OnThrow(PlayerController player) : IGameEvent;
