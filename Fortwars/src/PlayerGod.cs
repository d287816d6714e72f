using Sandbox;

namespace Fortwars;

/// <summary>
/// While this is on the player, HealthComponent takes no damage.
/// </summary>
public sealed class PlayerGod : Component
{
}
