/*
 * Declares an empty game event record for dispatch through Sandbox.Events.
 */
using Sandbox.Events;

namespace Fortwars;

public record OnItemEquipped : IGameEvent;
