/*
 * Which body region a hit landed on; Other is zero, the default.
 */
namespace BNB;

public enum HitboxLimb
{
	Other,
	Torso,
	Head
}
