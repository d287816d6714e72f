namespace Fortwars;

/// <summary>
/// Base for class abilities; holds the charge cost and spends it before the ability runs.
/// </summary>
public abstract class ClassAbility : Component {
    /// <summary>
    /// How much the ability consumes when activated.
    /// </summary>
    [Property]
    public virtual float AbilityConsumeAmount { get; set; } = 50;

    /// <summary>
    /// An invalid controller or too little charge returns without spending anything. Otherwise the
    /// cost is spent before OnActivate runs.
    /// </summary>
    public void OnActivateInternal(PlayerController playerController) {
        if (!playerController.IsValid() || !playerController.CanUseAbility(AbilityConsumeAmount)) {
            return;
        }
        playerController.UseAbility(AbilityConsumeAmount);
        OnActivate(playerController);
    }
    
    public void OnPlayerUpdateInternal(PlayerController playerController) {
        OnPlayerUpdate(playerController);
    }

    /// <summary>
    /// By default the ability is usable in any state.
    /// </summary>
    public virtual bool CanUse(PlayerController playerController) {
        return true;
    }
    
    /// <summary>
    /// Called when the ability is activated by the player.
    /// Such as when the player presses a key to use the ability.
    /// </summary>
    protected virtual void OnActivate(PlayerController playerController) { }
    
    /// <summary>
    /// Called every frame while the ability is on the player.
    /// </summary>
    protected virtual void OnPlayerUpdate(PlayerController playerController) { }
}
