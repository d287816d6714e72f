/*
 * Main menu panel component. On start it launches an endless loop that polls for lobbies every
 * five real-time seconds and sets Fetching around each query. Menu buttons toggle CurrentState.
 * BuildHash combines the state, Fetching and the lobby count, so the panel rebuilds when any of
 * them changes. Launching a map sets LaunchArguments.Map and then loads MainScene, while joining
 * connects by lobby id.
 */
using System.Linq;
using Sandbox;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Sandbox.Network;
using Sandbox.UI;

namespace Fortwars;

public partial class MainMenu : PanelComponent
{
	public bool Fetching { get; set; }

	[Property] public SceneFile MainScene { get; set; }

	[Property, MapAssetPath]
	public string MapIndent { get; set; }

	private MapInfo SelectedMap
	{
		get; set;
	}

	[DefaultValue( false )]
	public bool IsShowingCopiedMessage
	{
		get; set;
	}

	private GamemodeResource _gamemodeResource;
	[DefaultValue( MenuState.None )]
	public MenuState CurrentState { get; set; } = MenuState.None;

	public List<LobbyInformation> Lobbies { get; set; } = new();

	private GamemodeResource SelectedGamemode
	{
		get => _gamemodeResource;
		set {
			_gamemodeResource = value;
			// Assigning null only clears the field, and a non-null pick is skipped when there is
			// no current manager.
			if ( _gamemodeResource is not null )
			{
				GameSystemManager.Current?.SetGamemode( value );
			}
		}
	}

	[DefaultValue( "Song: Orca by Wintersleep" )]
	public string MusicCreditText { get; set; } = "Song: Orca by Wintersleep";

	private void OnGamemodeSelected( GamemodeResource gamemode )
	{
	}

	[Button( "", "" )]
	public void LoadMap()
	{
		// Does nothing when no map ident is set or when running in the editor.
		if ( string.IsNullOrEmpty( MapIndent ) || Scene.IsEditor ) return;

		LaunchArguments.Map = MapIndent;
		Game.ActiveScene?.Load( MainScene );
	}

	public async Task FetchLobbyInfo()
	{
		// The loop never exits: each pass queries the lobbies, clears Fetching, then waits five
		// seconds before querying again.
		while ( true )
		{
			Fetching = true;
			Lobbies = await Networking.QueryLobbies();
			Fetching = false;
			await Task.DelayRealtimeSeconds( 5 );
		}
	}

	public void SelectMap( MapInfo map )
	{
		// Picking the map that is already selected deselects it.
		if ( map == SelectedMap )
		{
			SelectedMap = null;
			return;
		}
		SelectedMap = map;
	}

	protected override void OnStart()
	{
		_ = FetchLobbyInfo(); // Dont await this, as it will block thread
	}

	public void OnSelect( Package package )
	{
		LaunchArguments.Map = package.FullIdent;
		Game.ActiveScene?.Load( MainScene );
	}

	public void JoinLobby( LobbyInformation lobby )
	{
		Networking.Connect( lobby.LobbyId );
	}

	public void ChangeMenuState( MenuState state )
	{
		// if we're clicking on a menu item that's already open, close the menu
		if ( CurrentState == state )
		{
			// For example, with Lobbies open, clicking Lobbies again yields None.
			state = MenuState.None;
		}
		CurrentState = state;
	}

	public async void CopyMusicLink()
	{
		Clipboard.SetText( "https://www.youtube.com/watch?v=3RRsi5BZxQU&list=RD3RRsi5BZxQU&start_radio=1" );
		MusicCreditText = "Copied to clipboard!";
		IsShowingCopiedMessage = true;
		// BuildHash ignores the credit text and flag, so a rebuild is forced explicitly here and
		// again after the two-second revert.
		StateHasChanged();
		await Task.Delay( 2000 );
		MusicCreditText = "Song: Orca by Wintersleep";
		IsShowingCopiedMessage = false;
		StateHasChanged();
	}

	/// <summary>
	/// the hash determines if the system should be rebuilt. If it changes, it will be rebuilt
	/// </summary>
	protected override int BuildHash() => HashCode.Combine( CurrentState, Fetching, Lobbies?.Count() );

	public enum MenuState
	{
		About,
		LobbyCreation,
		Lobbies,
		Leaderboards,
		None
	}
}
