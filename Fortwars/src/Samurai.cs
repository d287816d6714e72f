/*
 * Ability that dashes the player along the full view direction, pitch included, by DashForce, and
 * is usable whenever the character controller is valid.
 */
namespace Fortwars;

public sealed class Samurai : ClassAbility
{
	[Property]
	public float DashForce { get; set; } = 500f;

	protected override void OnActivate(PlayerController playerController) {
		base.OnActivate(playerController);
		playerController.shrimpleCharacterController.Punch( playerController.EyeAngles.Forward * DashForce );
	}

	public override bool CanUse(PlayerController playerController) {
		return playerController.shrimpleCharacterController.IsValid();
	}
}
