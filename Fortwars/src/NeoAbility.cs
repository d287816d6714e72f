/*
 * Ability that launches the player along the view direction with JumpForce, and reports itself
 * usable only while in the air.
 */
namespace Fortwars;

public sealed class NeoAbility : ClassAbility {
	[Property]
	public float JumpForce { get; set; } = 1000f;

    protected override void OnActivate(PlayerController playerController) {
        base.OnActivate(playerController);
        if (playerController.shrimpleCharacterController.IsValid() == false) {
            return;
        }

        // Forward includes pitch, so looking up sends the punch partly upward.
        var forward = playerController.EyeAngles.Forward * JumpForce;
        playerController.shrimpleCharacterController.Punch(in forward);
    }

    public override bool CanUse(PlayerController playerController) {
        return playerController is not null && playerController.shrimpleCharacterController.IsValid() &&
               !playerController.shrimpleCharacterController.IsOnGround;
    }
}
