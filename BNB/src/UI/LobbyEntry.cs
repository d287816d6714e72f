/*
 * Renders one lobby as a row, with its name on the left and its map and member count on the right.
 * The count reads as Members/MaxMembers, so 3 of 8 shows "3/8". The root gets an extra "selected"
 * class while Selected is set.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox.Network;
using Sandbox.UI;

namespace BNB.UI;

/// <summary>
/// One row of the lobby browser: the lobby's name, map and players.
/// </summary>
public class LobbyEntry : Panel
{
	public LobbyInformation LobbyInformation { get; set; }
	public bool Selected { get; set; }

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		builder.AddAttribute( 1, "class", Selected ? "lobby-entry selected" : "lobby-entry" );
		builder.OpenElement( 2, "text", null );
		builder.AddAttribute( 3, "class", "left" );
		builder.AddContent( 4, LobbyInformation.Name );
		builder.CloseElement();
		builder.OpenElement( 5, "div", null );
		builder.AddAttribute( 6, "class", "right" );
		builder.OpenElement( 7, "text", null );
		builder.AddContent( 8, LobbyInformation.Map );
		builder.CloseElement();
		builder.OpenElement( 9, "text", null );
		builder.AddContent( 10, $"{LobbyInformation.Members}/{LobbyInformation.MaxMembers}" );
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// The hash combines every lobby value the row shows, plus Selected. Changing any of them
	/// therefore changes the hash, and the panel is rebuilt. A shown value left out of this list
	/// would go stale on screen.
	/// </summary>
	protected override int BuildHash()
	{
		var lobby = LobbyInformation;
		return HashCode.Combine( lobby.LobbyId, lobby.Name, lobby.Map, lobby.Members, lobby.MaxMembers, Selected );
	}
}
