using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Dropping an object
/// </summary>
/// <param name="player"></param>
public record OnDrop(PlayerController player) : IGameEvent;
