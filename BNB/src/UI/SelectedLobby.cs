/*
 * Shows the lobby picked in the browser, with its name, its map and a count such as "3/8 players".
 * The Join button's click handler connects to that lobby by its LobbyId.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox.Network;
using Sandbox.UI;

namespace BNB.UI;

/// <summary>
/// Details of the lobby picked in the browser, with a button that joins it.
/// </summary>
public class SelectedLobby : Panel
{
	public LobbyInformation LobbyInformation { get; set; }

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		builder.AddAttribute( 1, "class", "selected-lobby" );
		builder.OpenElement( 2, "text", null );
		builder.AddAttribute( 3, "class", "name" );
		builder.AddContent( 4, LobbyInformation.Name );
		builder.CloseElement();
		builder.OpenElement( 5, "text", null );
		builder.AddAttribute( 6, "class", "map" );
		builder.AddContent( 7, LobbyInformation.Map );
		builder.CloseElement();
		builder.OpenElement( 8, "text", null );
		builder.AddAttribute( 9, "class", "players" );
		builder.AddContent( 10, $"{LobbyInformation.Members}/{LobbyInformation.MaxMembers} players" );
		builder.CloseElement();
		builder.OpenElement<Button>( 11, "Button" );
		// Join is handed over as an Action, so a click reads LobbyInformation when it happens. A
		// lobby set after this render is still the one joined.
		builder.AddAttribute( 12, "OnClicked", (Action)Join );
		builder.AddContent( 13, "Join" );
		builder.CloseElement();
		builder.CloseElement();
	}

	public void Join()
	{
		Networking.Connect( LobbyInformation.LobbyId );
	}

	/// <summary>
	/// This is the same field set as LobbyEntry's hash, minus a selection flag, which this panel
	/// does not have.
	/// </summary>
	protected override int BuildHash()
	{
		var lobby = LobbyInformation;
		return HashCode.Combine( lobby.LobbyId, lobby.Name, lobby.Map, lobby.Members, lobby.MaxMembers );
	}
}
