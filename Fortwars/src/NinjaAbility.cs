/*
 * Ability that punches the player straight up by JumpForce, 500 by default, and reports itself
 * usable only while on the ground.
 */
namespace Fortwars;

public sealed class NinjaAbility : ClassAbility {
	[Property]
	public float JumpForce { get; set; } = 500f;

	protected override void OnActivate(PlayerController playerController) {
		base.OnActivate(playerController);
		
		playerController.shrimpleCharacterController.Punch( Vector3.Up * JumpForce );
	}

	public override bool CanUse(PlayerController playerController) {
		return playerController.shrimpleCharacterController.IsValid() && playerController.shrimpleCharacterController.IsOnGround;
	}
}
