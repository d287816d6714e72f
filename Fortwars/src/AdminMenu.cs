/*
 * A developer-only overlay panel that builds a folding menu of buttons and checkboxes, where each
 * click runs a console command such as resetting players, advancing the stage or giving a tool.
 * Each render asks SpecialUserRegistry.CanCheat about the local connection and hides the panel for
 * anyone who fails. OnStart picks the title shown in the header. OnFixedUpdate flips Folded on the
 * AdminMenu input, and the two toggle methods flip local flags. BuildHash includes every one of
 * these values, so any change to them yields a new hash that tells the panel to rebuild its
 * markup.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.UI;

namespace Fortwars;

public class AdminMenu : PanelComponent
{
	[Property] public string DisplayTitle { get; set; } = "DEV";
	/// <summary>
	/// Starts true, so the root has no "unfolded" class until the AdminMenu input is first pressed.
	/// </summary>
	[Property] public bool Folded { get; set; } = true;
	
	/// <summary>
	/// These flags count this panel's own clicks and only drive the checkmarks; nothing here reads
	/// back whether the console command actually took effect.
	/// </summary>
	private bool GodModeEnabled { get; set; } = false;
	private bool NoclipEnabled { get; set; } = false;
	
	/// <summary>
	/// The hash covers exactly the four values that change the markup; a new value that alters
	/// rendering must be added here or the panel will not redraw when it changes.
	/// </summary>
	protected override int BuildHash() => System.HashCode.Combine( DisplayTitle, Folded, GodModeEnabled, NoclipEnabled );

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		// The root is still emitted for players without permission, but with opacity 0, so the
		// panel is invisible to them.
		builder.AddAttribute( 1, "style", "opacity: " + ( !SpecialUserRegistry.CanCheat( Connection.Local ) ? "0" : "1" ) );
		builder.AddAttribute( 2, "class", Folded ? "" : "unfolded" );

		builder.OpenElement( 3, "div", null );
		builder.AddAttribute( 4, "class", "title" );
		// The permission check runs again here, so no title, options or command buttons are built
		// for a connection that cannot cheat.
		if ( !SpecialUserRegistry.CanCheat( Connection.Local ) )
		{
			return;
		}
		builder.OpenElement( 5, "label", null );
		builder.AddAttribute( 6, "class", "title" );
		builder.AddContent( 7, DisplayTitle );
		builder.CloseElement();
		builder.AddMarkupContent( 9, "<label id=\"menutext\">MENU</label>" );
		builder.CloseElement();

		builder.OpenElement( 11, "div", null );
		builder.AddAttribute( 12, "class", "options" );
		builder.AddMarkupContent( 13, "<label class=\"spacer\">Game State</label>" );

		builder.OpenElement( 14, "div", null );
		builder.AddAttribute( 15, "class", "wideload" );

		builder.OpenElement( 16, "button", null );
		// Each button sends its command name to ConsoleSystem.Run on click; this panel passes no
		// arguments.
		builder.AddAttribute( 17, "onclick", new Action( () => ConsoleSystem.Run( "gm_reset_players" ) ) );
		builder.AddContent( 18, "Reset Players" );
		builder.CloseElement();

		builder.OpenElement( 20, "button", null );
		builder.AddAttribute( 21, "onclick", new Action( () => ConsoleSystem.Run( "gm_reset_ball" ) ) );
		builder.AddContent( 22, "Reset Ball" );
		builder.CloseElement();

		builder.OpenElement( 24, "button", null );
		builder.AddAttribute( 25, "onclick", new Action( () => ConsoleSystem.Run( "gm_reset_game" ) ) );
		builder.AddContent( 26, "Reset Game" );
		builder.CloseElement();

		builder.CloseElement();

		builder.OpenElement( 28, "button", null );
		builder.AddAttribute( 29, "onclick", new Action( () => ConsoleSystem.Run( "gm_stage_advance" ) ) );
		builder.AddContent( 30, "Next Stage" );
		builder.CloseElement();

		builder.OpenElement( 32, "button", null );
		builder.AddAttribute( 33, "onclick", new Action( () => ConsoleSystem.Run( "prop_remove_all" ) ) );
		builder.AddContent( 34, "Remove All Props" );
		builder.CloseElement();

		builder.AddMarkupContent( 36, "<label class=\"spacer\">Combat</label>" );

		builder.OpenElement( 37, "div", null );
		// The "checked" class and the ✓ mark both come from GodModeEnabled, so the box looks
		// ticked after an odd number of clicks.
		builder.AddAttribute( 38, "class", "checkbox " + ( GodModeEnabled ? "checked" : "" ) );
		builder.AddAttribute( 39, "onclick", new Action( ToggleGodMode ) );
		builder.OpenElement( 40, "div", null );
		builder.AddAttribute( 41, "class", "checkpanel" );
		builder.OpenElement( 42, "div", null );
		builder.AddAttribute( 43, "class", "checklabel" );
		builder.AddContent( 44, GodModeEnabled ? "✓" : "" );
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent( 46, "<span class=\"label\">God Mode</span>" );
		builder.CloseElement();

		builder.AddMarkupContent( 48, "<label class=\"spacer\">Movement</label>" );

		builder.OpenElement( 49, "div", null );
		builder.AddAttribute( 50, "class", "checkbox " + ( NoclipEnabled ? "checked" : "" ) );
		builder.AddAttribute( 51, "onclick", new Action( ToggleNoclip ) );
		builder.OpenElement( 52, "div", null );
		builder.AddAttribute( 53, "class", "checkpanel" );
		builder.OpenElement( 54, "div", null );
		builder.AddAttribute( 55, "class", "checklabel" );
		builder.AddContent( 56, NoclipEnabled ? "✓" : "" );
		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent( 58, "<span class=\"label\">Noclip</span>" );
		builder.CloseElement();

		builder.AddMarkupContent( 60, "<label class=\"spacer\">Construction</label>" );

		builder.OpenElement( 61, "button", null );
		builder.AddAttribute( 62, "onclick", new Action( () => ConsoleSystem.Run( "give_propgun" ) ) );
		builder.AddContent( 63, "Give Prop Gun" );
		builder.CloseElement();

		builder.OpenElement( 65, "button", null );
		builder.AddAttribute( 66, "onclick", new Action( () => ConsoleSystem.Run( "give_physgun" ) ) );
		builder.AddContent( 67, "Give Phys Gun" );
		builder.CloseElement();

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Runs once when the component starts: it logs the local SteamId and whether it is in
	/// Developers, then sets the title.
	/// </summary>
	protected override void OnStart()
	{
		Log.Info($"Current SteamID: {Connection.Local.SteamId}");
		Log.Info($"Is in developers: {SpecialUserRegistry.Developers.Contains(Connection.Local.SteamId)}");
		
		if (!SpecialUserRegistry.CanCheat(Connection.Local))
		{
			Log.Info($"Failed cheat permission check");
			return;
		}
		
		// A connection that passes CanCheat but is not in Developers gets the title ADMIN; a
		// developer keeps the DisplayTitle set on the property.
		if ( !SpecialUserRegistry.Developers.Contains(Connection.Local.SteamId))
		{
			DisplayTitle = "ADMIN";
		}
    }

	protected override void OnFixedUpdate()
	{
		if ( Input.Pressed("AdminMenu")) 
		{
			// Each press flips the state, and the next build adds or removes the "unfolded" class
			// to match.
			Folded = !Folded;
		}
	}
	
	private void ToggleGodMode()
	{
		GodModeEnabled = !GodModeEnabled;
		// The flag is flipped first and the god command runs without arguments, so pressing twice
		// returns both the flag and the command state to where they started.
		ConsoleSystem.Run("god");
	}
	
	private void ToggleNoclip()
	{
		NoclipEnabled = !NoclipEnabled;
		ConsoleSystem.Run("noclip");
	}
}
