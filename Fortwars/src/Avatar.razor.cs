using System;
using System.Diagnostics.Metrics;
using System.Runtime.InteropServices.Marshalling;

namespace Fortwars;
public class Avatar : PanelComponent
{
	protected override string GetRenderTreeChecksum() => "e0d9940467dec6dcfc2b62f1ed4a79d24d9a2e97";

	/// <summary>
	/// the hash determines if the system should be rebuilt. If it changes, it will be rebuilt
	/// </summary>
	protected override int BuildHash() => HashCode.Combine(
		new Func<Connection, string>(GetAvatarTexture),
		GetPlayerController()?.IsRespawning
	);

	// finds the player controller in this root, used to know when it is respawning
	private PlayerController GetPlayerController()
	{
		// Returns null when there is no root or no controller.
		return GameObject?.Root?.Components?.Get<PlayerController>();
	}
	// uses the connection to grab the player avatar in game
	public string GetAvatarTexture(Connection connection)
	{
		return $"avatar:{connection.SteamId}";
	}
	// builds the panel in game
	protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
	{
		

		// the outer element is the root of the avatar panel
		__builder.OpenElement(0, "root");
		// the avatar is displayed on proxies only
		if (!IsProxy) return;
		// A missing controller counts as not respawning, so the avatar still shows.
		var IsRespawning = GetPlayerController()?.IsRespawning ?? false;

		// nothing is shown while the player is respawning
		if (IsRespawning) return;

		// The sequence numbers passed to the builder must stay fixed for each element position,
		// because the renderer matches elements by them between rebuilds.
		__builder.AddMarkupContent(1, "<div class=\"title\"></div>\r\n\t");
		__builder.OpenElement(2, "img");
		// This uses the owner's connection, not the local one. An owner with SteamId 123 gives
		// "avatar:123".
		__builder.AddAttribute(3, "src", GetAvatarTexture(Network.Owner));
		__builder.CloseElement();
		__builder.CloseElement(); // closing root

	}

}
