/*
 * Flags the owning player as away after 600 seconds in which their eye angles barely change, then
 * respawns them once. OnStart falls back to a PlayerController on the same object when none is
 * assigned, and records the starting view. OnUpdate runs only on the owning client: any real look
 * change resets the idle timer and clears both flags. Otherwise, once the threshold passes, it
 * sets IsAFK and calls TriggerRespawn a single time. IsAFK is synced to other clients, while the
 * timers and the respawn flag stay local.
 */
using System;
using Sandbox;
using Sandbox.Events;

namespace Fortwars;

public sealed class AFKChecker : Component
{
    
    [Property] 
    public PlayerController PlayerController { get; set; }

    [Sync]
    [DefaultValue(false)]
    public bool IsAFK {get; private set;}   

    private const float AFK_TIME_THRESHOLD = 600f;
    private const float AFK_RETURN_INPUT_THRESHOLD = 1.0f;
    private Angles lastEyeAngles;
    /// <summary>
    /// Counts up from the last time it was set to zero, which happens on start and on each look
    /// change above the threshold.
    /// </summary>
    private TimeSince timeSinceLastMovement;
    private TimeSince timeSinceAFKKill;
    /// <summary>
    /// Keeps the respawn to one per idle spell; only a real look change clears it.
    /// </summary>
    private bool hasBeenKilledForAFK = false;

    protected override void OnStart()
    {
        // Proxies only receive the synced IsAFK, so setup is left to the owner.
        if (IsProxy )
        { 
            return; 
        }
        
        if ( !PlayerController.IsValid() )
            PlayerController = Components.Get<PlayerController>();

        if ( PlayerController.IsValid() )
        {
            lastEyeAngles = PlayerController.EyeAngles;
        }
        timeSinceLastMovement = 0f;
    }

    protected override void OnUpdate()
    {
        if ( IsProxy || !PlayerController.IsValid() ) return;

        // Looking around by more than the threshold (degrees, pitch plus yaw) counts as activity.
        var angles = PlayerController.EyeAngles;
        // The baseline moves only when this check passes, so slow drift adds up: pitch 0.4 plus
        // yaw 0.7 makes 1.1, which exceeds 1.0 and counts as activity.
        if ( MathF.Abs( angles.pitch - lastEyeAngles.pitch ) + MathF.Abs( angles.yaw - lastEyeAngles.yaw ) > AFK_RETURN_INPUT_THRESHOLD )
        {
            lastEyeAngles = angles;
            timeSinceLastMovement = 0f;
            IsAFK = false;
            hasBeenKilledForAFK = false;
        }

        if ( timeSinceLastMovement < AFK_TIME_THRESHOLD ) return;
        IsAFK = true;

        // Respawned once per idle spell.
        if ( hasBeenKilledForAFK ) return;
        hasBeenKilledForAFK = true;
        timeSinceAFKKill = 0f;
        TriggerRespawn();
        // The respawn turns the player to the spawn's facing, which is no return from AFK.
        lastEyeAngles = PlayerController.EyeAngles;
    }

    private void TriggerRespawn()
    {
        if (!PlayerController.IsValid()) return;

        if ( !PlayerController.AnimHelper.IsValid() || !PlayerController.AnimHelper.Target.IsValid() )
            return;
                    
        // Captured before the reset event, so the delayed callback re-enables the same renderer's
        // object.
        SkinnedModelRenderer modelRenderer = PlayerController.AnimHelper.Target;
        GameEvent.Dispatch(PlayerController.GameObject, new PlayerReset());
            
        // After 0.1 seconds the model is shown again on all clients, the current item is
        // re-equipped and the respawning flag is cleared.
        PlayerController.Invoke(0.1f, () =>
        { 
            PlayerController.BroadcastEnable(modelRenderer.GameObject, true);

            if (PlayerController.Inventory.IsValid())
            {
                PlayerController.Inventory.CanSwitch = true;
                PlayerController.Inventory.ChangeItem(PlayerController.Inventory.Index, PlayerController.Inventory?.Items);
            }

            PlayerController.IsRespawning = false;   
        });
    }
}
