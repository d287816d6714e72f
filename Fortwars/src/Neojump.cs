/*
 * Component holding a jump flag, a jump count and a cooldown timer.
 */
using Sandbox;

#nullable enable

namespace Fortwars;

public sealed class Neojump : Component{

	private bool CanJump = true;

	private int JumpCount;
	private TimeSince timeSinceCooldown;
}
