/*
 * Destroys any tagged Fortwars prop that enters this trigger and logs the event.
 */
using Sandbox;

namespace Fortwars;


public sealed class WallTrigger : Component, Component.ITriggerListener
{
    void ITriggerListener.OnTriggerEnter( Collider other )
    {
        FortwarsProp fw;
        // Searches the entering collider's object and its parents, so a collider on a child of the
        // prop still counts.
        if (other.GameObject.Components.TryGet<FortwarsProp>(out fw, FindMode.EverythingInSelf | FindMode.InParent))
        {
            if (!fw.Tags.Has("fwprop")) return;

            fw.DestroyProp();
            Log.Info("KICKABLE OFFENSE");
        }
    }
}
