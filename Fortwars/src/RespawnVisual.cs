/*
 * Tints three particle effects with the team color when the component starts, then plays the spawn
 * sound at the object's position if one is assigned.
 */
using Sandbox;

namespace Fortwars;

public sealed class RespawnVisual : Component
{
    [Property] public SoundEvent SpawnSound { get; set; }
    [Property] public Color TeamTint { get; set; } = Color.White;
    
    [Property] private GameObject Particle1 { get; set; }
    [Property] private GameObject Particle2 { get; set; }
    [Property] private GameObject Particle3 { get; set; }

    protected override void OnStart()
    {
        // Each of the three particle objects must carry a ParticleEffect; ApplyColor is set
        // alongside Tint on each one.
        Particle1.GetComponent<ParticleEffect>().ApplyColor = true;
        Particle1.GetComponent<ParticleEffect>().Tint = TeamTint;
        
        Particle2.GetComponent<ParticleEffect>().ApplyColor = true;
        Particle2.GetComponent<ParticleEffect>().Tint = TeamTint;
        
        Particle3.GetComponent<ParticleEffect>().ApplyColor = true;
        Particle3.GetComponent<ParticleEffect>().Tint = TeamTint;
        
        if (SpawnSound.IsValid())
        {
            PlaySpawnSound(WorldPosition);
        }
    }

    /// <summary>
    /// Other code can call this to play the sound at any position. It returns early with a warning
    /// when no sound is assigned, so the check in OnStart only avoids that warning.
    /// </summary>
    public void PlaySpawnSound(Vector3 pos)
    {
        if (!SpawnSound.IsValid())
        {
            Log.Warning("SpawnSound is null!");
            return;
        }

        var handle = Sound.Play(SpawnSound, pos);

        // Debug to check if sound is playing
        Log.Info("Playing SpawnSound.");

        if (handle.IsValid())
        {
            handle.Volume = handle.Volume;
        }
    }
}
