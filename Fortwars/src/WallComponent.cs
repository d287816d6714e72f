/*
 * Turns a wall on during the build phases (build mode and overtime build) and off during fight,
 * overtime fight, game end and waiting. Each game event handler calls ToggleEnable, which all
 * clients run together.
 */
using Sandbox;
using Sandbox.Events;

namespace Fortwars;


public sealed class WallComponent : Component, IGameEventHandler<OnBuildMode>, IGameEventHandler<OnFightMode>, IGameEventHandler<OnGameOvertimeBuild>, IGameEventHandler<OnGameEnd>, IGameEventHandler<OnGameOvertimeFight>, IGameEventHandler<OnGameWaiting>
{
    void IGameEventHandler<OnBuildMode>.OnGameEvent(OnBuildMode eventArgs)
    {
        ToggleEnable(true);
    }

    void IGameEventHandler<OnFightMode>.OnGameEvent(OnFightMode eventArgs)
    {
        ToggleEnable(false);
    }


    void IGameEventHandler<OnGameOvertimeBuild>.OnGameEvent(OnGameOvertimeBuild eventArgs)
    {
        ToggleEnable(true);
    }

    void IGameEventHandler<OnGameEnd>.OnGameEvent(OnGameEnd eventArgs)
    {
        ToggleEnable(false);
    }

    void IGameEventHandler<OnGameOvertimeFight>.OnGameEvent(OnGameOvertimeFight eventArgs)
    {
        ToggleEnable(false);
    }

    void IGameEventHandler<OnGameWaiting>.OnGameEvent(OnGameWaiting eventArgs)
    {
        ToggleEnable(false);
    }

    /// <summary>
    /// Broadcast reliably, so every client applies the same enable state and none of them misses a
    /// phase change.
    /// </summary>
    [Rpc.Broadcast( NetFlags.Reliable )]
    public void ToggleEnable( bool enable )
    {
        foreach ( var comp in Components.GetAll() ) 
        {
            // The wall component leaves itself out, so it always stays enabled while it turns its
            // sibling components on or off.
            if ( comp is not WallComponent)
            {
                comp.Enabled = enable;
            }
        }
        // Only direct children are toggled; their own descendants follow through the hierarchy.
        foreach ( var child in GameObject.Children) 
        {
            child.Enabled = enable;
        }
    }
}
