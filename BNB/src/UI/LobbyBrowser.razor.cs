/*
 * Fetches network lobbies and keeps only those not owned by the local player. The constructor
 * stores itself in the static Instance and starts the first query without awaiting it.
 */
using Sandbox.UI;
using Sandbox.Network;
using Sandbox;
using SmallFishUtils;

namespace BNB.UI;

public partial class LobbyBrowser : Panel
{
	public static LobbyBrowser Instance { get; private set; }

	public bool IsQuerying { get; private set; } = false;

	private List<LobbyInformation> _lobbies = new List<LobbyInformation>();
	private LobbyInformation? _selectedLobby;

	private Panel _lobbyPanel;

	public LobbyBrowser()
	{
		Instance = this;

		_ = Query();
	}

	public async Task Query()
	{
		// A second call made while a query is running returns at once and does not wait for the
		// first.
		if ( IsQuerying ) return;
		IsQuerying = true;

		List<LobbyInformation> lobbies;
		try { lobbies = await Networking.QueryLobbies(); }
		finally { IsQuerying = false; }

		_lobbies.Clear();
		foreach ( var lobby in lobbies )
		{
			var friend = new Sandbox.Friend( (long)lobby.OwnerId );
			if ( friend.IsMe ) continue;

			_lobbies.Add( lobby );
		}
	}

	protected override int BuildHash()
	{
		// The panel redraws when the set of lobby IDs or the querying flag changes.
		return HashCode.Combine( _lobbies.HashCombine( lobby => HashCode.Combine( lobby.LobbyId ) ), IsQuerying );
	}
}
