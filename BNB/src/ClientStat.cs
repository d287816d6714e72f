/*
 * Names of statistics tracked per client, from kills and deaths to building counts.
 */
namespace BNB;

public enum ClientStat
{
	Deaths,
	Kills,
	Matches_Won,
	Solo_Wins,
	Pacifist_Wins,
	Matches_Lost,
	Matches_Tied,
	Grenade_Kills,
	Blocks_Destroyed,
	Blocks_Placed,
	Suicides,
	Objective_Points,
	Highest_Killstreak,
	Times_Landscaped
}
