/*
 * Destroys its object once Time seconds pass after waking, defaulting to 0.02 seconds for
 * near-immediate removal.
 */
namespace Fortwars;

public sealed class DestroyerFast : Component
{
	[Property] public float Time { get; set; } = 0.02f;
	public TimeUntil DestroyTime { get; set; } = 0f;

	protected override void OnAwake()
	{
		DestroyTime = Time;
	}

	protected override void OnUpdate()
	{
		if ( DestroyTime )
		{
			GameObject.Destroy();
		}
	}
}
