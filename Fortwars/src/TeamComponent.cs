using Sandbox;

namespace Fortwars;

/// <summary>
/// The team of a player; set by the host.
/// </summary>
public sealed class TeamComponent : Component
{
	[Property, Sync( SyncFlags.FromHost )] public Team Team { get; private set; } = Team.None;

	public void SetTeam( Team team )
	{
		Team = team;

		// The name tag shows the team colour.
		var nameTag = GameObject.Root.Components.Get<NameTag>( FindMode.EverythingInSelfAndDescendants );
		if ( nameTag.IsValid() ) nameTag.TextColor = HUD.TeamColor( team );
	}

	/// <summary>
	/// Same team, and not None: team-less modes put everyone in None.
	/// </summary>
	public bool IsFriendly( TeamComponent other )
	{
		return other.IsValid() && Team != Team.None && other.Team == Team;
	}
}
