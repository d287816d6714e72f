// Stand-in for the engine host's command loop (standard input or a piped file of commands).
using System.Globalization;
using System.IO;
using Sandbox.Network;

namespace Sandbox;

public static class HostConsole
{
	static bool quit;

	/// <summary>Runs each line until the input ends or `quit`. A failing line is reported and the loop goes on.</summary>
	public static void Run( TextReader input )
	{
		quit = false;
		string line;
		while ( !quit && (line = input.ReadLine()) is not null )
		{
			try { Execute( line ); }
			catch ( Exception e ) { Log.Error( $"{line}: {e.GetType().Name}: {e.Message}" ); }
		}
	}

	public static void Execute( string line )
	{
		var args = ConsoleSystem.Split( line );
		if ( args.Count == 0 || args[0].StartsWith( "#" ) ) return;

		string Arg( int i ) => i < args.Count ? args[i] : throw new ArgumentException( $"usage: {Usage( args[0] )}" );
		float Number( int i ) => float.Parse( Arg( i ), CultureInfo.InvariantCulture );

		switch ( args[0].ToLowerInvariant() )
		{
			case "tick": EngineHost.Tick( Number( 1 ) ); break;
			case "join": Connection.Join( Arg( 1 ), args.Count > 2 ? long.Parse( args[2] ) : SteamIdFor( args[1] ) ); break;
			case "press": Input.Press( Arg( 1 ) ); break;
			case "hold": Input.Hold( Arg( 1 ) ); break;
			case "release": Input.Release( Arg( 1 ) ); break;
			case "look": Input.AnalogLook = new Angles( Number( 1 ), Number( 2 ), 0 ); break;
			case "move": Input.AnalogMove = new Vector3( Number( 1 ), Number( 2 ), 0 ); break;
			case "ui": EngineHost.Output.WriteLine( Sandbox.UI.UiHost.Dump( Game.ActiveScene ) ); break;
			case "click":
				var text = string.Join( " ", args.Skip( 1 ) );
				if ( !Sandbox.UI.UiHost.Click( Game.ActiveScene, text ) ) EngineHost.Output.WriteLine( $"[ui] nothing to click with text \"{text}\"" );
				break;
			case "esc": Input.EscapePressed = true; break;
			case "put": Put( Arg( 1 ), new Vector3( Number( 2 ), Number( 3 ), Number( 4 ) ) ); break;
			case "lobby" when args.Count > 1 && args[1] == "add":
				Networking.AddLobby( new LobbyInformation
				{
					LobbyId = (ulong)Networking.QueryLobbies().Result.Count + 1,
					OwnerId = (ulong)SteamIdFor( Arg( 2 ) ),
					Name = Arg( 2 ),
					Map = Arg( 3 ),
					Members = (int)Number( 4 ),
					MaxMembers = (int)Number( 5 ),
				} );
				break;
			case "quit": quit = true; break;
			default: ConsoleSystem.Run( line ); break;
		}
	}

	static string Usage( string command ) => command switch
	{
		"join" => "join NAME [STEAMID]",
		"look" => "look PITCH YAW",
		"move" => "move X Y",
		"lobby" => "lobby add NAME MAP PLAYERS MAX",
		"put" => "put NAME X Y Z",
		"tick" => "tick SECONDS",
		_ => $"{command} ACTION",
	};

	/// <summary>Moves the scene's first root object owned by the named connection (the local one is "Player"): joined players have no input to move with.</summary>
	static void Put( string name, Vector3 position )
	{
		var owner = Connection.All.FirstOrDefault( c => string.Equals( c.DisplayName, name, StringComparison.OrdinalIgnoreCase ) );
		var go = Game.ActiveScene.Children.FirstOrDefault( g => owner is not null && g.Network.Owner == owner );
		if ( go is null ) throw new ArgumentException( $"no object owned by {name}" );
		go.WorldPosition = position;
	}

	/// <summary>A stable id from a name, in a range below every real account, so never a developer's nor the local one.</summary>
	static long SteamIdFor( string name )
	{
		uint hash = 2166136261;
		foreach ( var c in name.ToLowerInvariant() ) hash = (hash ^ c) * 16777619;
		return 76561190000000002 + hash % 1000000000;
	}
}
