/*
 * Destroys its object after Time seconds; the countdown set on wake reads true once it expires.
 */
namespace Fortwars;

public sealed class Destroyer : Component
{
	[Property] public float Time { get; set; } = 10f;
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
