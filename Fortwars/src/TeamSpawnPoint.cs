using Sandbox;

namespace Fortwars;

/// <summary>
/// Where players of a team spawn. Spawn points tagged "deathmatch" are the free-for-all spawns.
/// </summary>
public sealed class TeamSpawnPoint : Component
{
	[Property] public Team Team { get; set; }
}
