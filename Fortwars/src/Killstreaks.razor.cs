/*
 * Shows one kill-streak banner at a time. Each KillStreakEvent replaces the current notification
 * with the streak name and the owner's display name, sets a 3.5-second expiry and asks for a
 * re-render. OnUpdate clears the notification once that timer runs out. BuildRenderTree draws the
 * banner only while a notification exists.
 */
using System;
using Sandbox;
using Sandbox.UI;
using Sandbox.Events;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Fortwars;

public class Killstreaks : PanelComponent, IGameEventHandler<KillStreakEvent>
{
    private class Notification
    {
        public string Message { get; set; }
        public string PlayerName { get; set; }
        public RealTimeUntil ExpiryTime { get; set; }
    }

    /// <summary>
    /// A new event overwrites any banner still showing, which restarts its countdown.
    /// </summary>
    private Notification currentNotification;
    private const float NOTIFICATION_DURATION = 3.5f;

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "root", null );
        builder.OpenElement( 1, "div", null );
        builder.AddAttribute( 2, "class", "killstreak-container" );
        if ( currentNotification != null )
        {
            builder.OpenElement( 3, "div", null );
            builder.AddAttribute( 4, "class", "killstreak-notification" );
            builder.AddContent( 5, currentNotification.PlayerName );
            builder.AddContent( 6, " - " );
            builder.AddContent( 7, currentNotification.Message );
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnUpdate()
    {
        // RealTimeUntil converts to true once its time has passed, so this runs only on the frame
        // after expiry.
        if (currentNotification != null && currentNotification.ExpiryTime)
        {
            currentNotification = null;
            StateHasChanged();
        }
    }

    void IGameEventHandler<KillStreakEvent>.OnGameEvent( KillStreakEvent eventArgs)
	{
        ShowKillStreakNotification(eventArgs.StreakName,  eventArgs.Player.Network.Owner.DisplayName);
    }
    
    private void ShowKillStreakNotification(string streakName, string playerName)
    {
        currentNotification = new Notification
        {
            Message = streakName,
            PlayerName = playerName,
            ExpiryTime = NOTIFICATION_DURATION
        };
        StateHasChanged();
    }

    /// <summary>
    /// The hash ignores expiry time, so a repeat of the same streak by the same player gives an
    /// unchanged hash.
    /// </summary>
    protected override int BuildHash() => HashCode.Combine(currentNotification?.Message, currentNotification?.PlayerName);
}
