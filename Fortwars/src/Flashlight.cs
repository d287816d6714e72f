/*
 * Switches a player's flashlight from the "Flashlight" input on the owning client, and every
 * client copies the synced on/off state onto FlashlightObject each frame. Toggling or setting the
 * state broadcasts a click sound and clears the light's transform interpolation. A DeathEvent for
 * this player turns a lit flashlight off.
 */
using Sandbox;
using Sandbox.Events;

namespace Fortwars;

public sealed class Flashlight : Component, IGameEventHandler<DeathEvent>
{
    [Property] [Group("References")] public GameObject FlashlightObject { get; set; }

    [Sync]
    [DefaultValue(false)]
    public bool IsFlashlightOn { get; set; }

    protected override void OnUpdate()
    {
        if (!IsProxy)
        {
            HandleInput();
        }

        // Runs on proxies too, so remote copies follow the synced IsFlashlightOn.
        UpdateFlashlight();
    }

    private void HandleInput()
    {
        if (Input.Pressed("Flashlight"))
        {
            ToggleFlashlight();
        }
    }

    public void ToggleFlashlight()
    {
        IsFlashlightOn = !IsFlashlightOn;
        BroadcastFlashlightSound();
        ClearFlashlightInterpolation();
    }

    public void SetFlashlight(bool enabled)
    {
        IsFlashlightOn = enabled;
        BroadcastFlashlightSound();
        ClearFlashlightInterpolation();
    }

    private void UpdateFlashlight()
    {
        if (FlashlightObject.IsValid())
        {
            FlashlightObject.Enabled = IsFlashlightOn;
        }
    }

    private void ClearFlashlightInterpolation()
    {
        if (FlashlightObject.IsValid())
        {
            FlashlightObject.Transform.ClearInterpolation();
        }
    }

    [Rpc.Broadcast(NetFlags.Reliable)]
    private void BroadcastFlashlightSound()
    {
        // Every client plays the click; only the owner lowers it to 0.4 volume and hears it as a
        // local sound.
        var flashlightSound = Sound.Play("flashlight.toggle", 0f);
        if (!IsProxy)
        {
            flashlightSound.Volume = 0.4f;
            flashlightSound.ListenLocal = true;
        }
    }

    public void OnGameEvent(DeathEvent e)
    {
        // Only a lit flashlight is switched off, so a dead player whose light is already off hears
        // no click.
        if (e.Player == GameObject && IsFlashlightOn)
        {
            SetFlashlight(false);
        }
    }
}
