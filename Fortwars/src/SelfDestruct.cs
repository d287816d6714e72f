/*
 * Destroys its GameObject once a countdown set at creation, five seconds by default, runs out.
 */
using Sandbox;

namespace Fortwars;
/// <summary>
/// Attach this to a GameObject to destroy it after a delay.
/// </summary>
public sealed class SelfDestruct : Component
{
	public TimeUntil selfDestructTime {get; set;} = 5.0f;
	protected override void OnUpdate()
	{
		// A TimeUntil counts as true once its target time has passed.
		if ( selfDestructTime)
		{
			GameObject.Destroy();
		}
	}
}
