using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Punting an object
/// </summary>
/// <param name="player"></param>
public record OnPunt(PlayerController player) : IGameEvent;
