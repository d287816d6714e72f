/*
 * Ability that heals the player by 50 on activation, capped at max health, so 80 of 100 becomes
 * 100.
 */
namespace Fortwars;

public sealed class Juggernaut : ClassAbility {
    protected override void OnActivate(PlayerController playerController) {
        base.OnActivate(playerController);
        if(playerController.HealthComponent.IsValid())
        {
            playerController.HealthComponent.Health = Math.Min(playerController.HealthComponent.Health + 50, playerController.HealthComponent.MaxHealth);   
        }

    }
}
