using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// Grabbing an object
/// </summary>
/// <param name="player"></param>
public record OnGrab(PlayerController player) : IGameEvent;
