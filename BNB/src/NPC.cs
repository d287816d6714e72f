namespace BNB;

/// <summary>
/// A computer-driven unit. Whatever drives it sets WishVelocity and where it looks.
/// </summary>
public class NPC : Component
{
	[Property] public float EyeHeight { get; set; } = 64f;
	[Sync] public Vector3 WishVelocity { get; set; }
	[Sync] public Rotation EyeRotation { get; set; } = Rotation.Identity;

	public UnitComponent Unit => Components?.Get<UnitComponent>( FindMode.EverythingInSelfAndDescendants );
	public Vector3 EyePosition => WorldPosition + Vector3.Up * EyeHeight;
}
