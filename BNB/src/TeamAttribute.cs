namespace BNB;

/// <summary>
/// Describes a <see cref="Team"/> member: its display name, whether it is a team players are put on
/// against other teams, and whether its members are human.
/// </summary>
[AttributeUsage( AttributeTargets.Field )]
public sealed class TeamAttribute : Attribute
{
	public string DisplayName { get; }
	public bool IsTeamplay { get; }
	public bool IsHuman { get; }

	public TeamAttribute( string displayName, bool isTeamplay, bool isHuman )
	{
		DisplayName = displayName;
		IsTeamplay = isTeamplay;
		IsHuman = isHuman;
	}
}
