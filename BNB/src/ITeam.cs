/*
 * Lets any implementer expose a readable and writable Team assignment.
 */
namespace BNB;

public interface ITeam
{
	Team Team { get; set; }
}
