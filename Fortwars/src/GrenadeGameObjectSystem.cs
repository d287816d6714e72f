/*
 * Keeps a networked list of recent explosions, each stored with position, radius, force and an age
 * timer that starts at zero when added.
 */
using Sandbox;
using System.Collections.Generic;

/// <summary>
/// Tracks recent grenade explosions
/// </summary>
public class GrenadeGameObjectSystem : GameObjectSystem<GrenadeGameObjectSystem>, Component.ISceneStage
{
    [Sync]
    public List<(Vector3 position, float radius, float force, TimeSince timeSince)> RecentExplosions { get; set; } = new();

    public GrenadeGameObjectSystem( Scene scene ) : base( scene )
    {
    }

    void Component.ISceneStage.Start()
    {
        // Runs at scene stage start, pruning entries whose age has passed two seconds so the list
        // holds only recent blasts.
        RecentExplosions?.RemoveAll( x => x.timeSince > 2.0f );
    }

    public void AddExplosion( Vector3 position, float radius, float force )
    {
        RecentExplosions?.Add( (position, radius, force, 0) );
    }
}
