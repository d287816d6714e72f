// Test helpers: a fresh engine with the start's prefabs and scenes, a map loaded in a chosen mode.
using System.IO;
using Fortwars;
using Host;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace GameTests;

public static class World
{
	/// <summary>A fresh engine whose output is kept in the returned writer.</summary>
	public static StringWriter Fresh()
	{
		GameSetup.RegisterAll();
		EngineHost.Reset();
		var output = new StringWriter();
		EngineHost.Output = output;
		return output;
	}

	/// <summary>Loads a map scene in the given gamemode (a file name under gamemodes/); the local player joins.</summary>
	public static Scene Map( string gamemode = "fortwars", string map = "main" )
	{
		var scene = Game.ActiveScene;
		GameSystemManager.Current.SetGamemode( ResourceLibrary.Get<GamemodeResource>( $"gamemodes/{gamemode}.gamemode" ) );
		EngineHost.LoadScene( $"scenes/{map}.scene" );
		return scene;
	}

	public static GameSystem System => GameSystem.Instance;

	public static PlayerController Player( Connection connection ) =>
		Game.ActiveScene.GetAllComponents<PlayerController>().First( x => x.Network.Owner == connection );

	/// <summary>Another connection joins through the host command, as a typed `join NAME` would.</summary>
	public static Connection Join( string name )
	{
		HostConsole.Execute( $"join {name}" );
		return Connection.All.Last();
	}
}
