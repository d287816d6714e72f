using Sandbox;

namespace Fortwars;

/// <summary>
/// Attach this to a GameObject to destroy it after a certain time
/// </summary>
public sealed class TimeSelfDestruct : Component
{
    [Property]
    private float Seconds {get; set;}
    private TimeUntil timeUntilDie;
    protected override void OnEnabled()
    {
        timeUntilDie = Seconds;
    }
    protected override void OnUpdate()
    {
        if ( timeUntilDie ) GameObject.Destroy();
    }
}
