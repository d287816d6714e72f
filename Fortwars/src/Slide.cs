/*
 * Ability that pushes the player along the view direction by SlideForce, and reports itself usable
 * only while the character controller is on the ground.
 */
namespace Fortwars;

public sealed class Slide : ClassAbility {
	[Property]
	public float SlideForce { get; set; } = 500f;

	protected override void OnActivate( PlayerController playerController ) {
		base.OnActivate(playerController);

		playerController.shrimpleCharacterController.Punch( playerController.EyeAngles.Forward * SlideForce );
	}

	public override bool CanUse(PlayerController playerController) {
		return playerController.shrimpleCharacterController.IsValid() && playerController.shrimpleCharacterController.IsOnGround;
	}
}
