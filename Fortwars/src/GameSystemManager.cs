/*
 * Declares game-phase events and a per-scene system holding the host-synced gamemode and map info.
 * After a scene loads, the host clones and network-spawns a core prefab, unless the scene is the
 * editor or already has a GameSystem, MainMenu or LoadBlocker. On a dedicated server, host startup
 * picks the map named by fw.dedi.mapoverride, falls back to a fixed main map, and LoadMap records
 * it before replacing the scene.
 */
using Sandbox.Events;

namespace Fortwars;

public record OnBuildMode : IGameEvent;
public record OnFightMode : IGameEvent; 
public record OnGameWaiting : IGameEvent; // This happens when you join a game in progress
public record OnGameOvertimeBuild : IGameEvent;
public record OnGameOvertimeFight : IGameEvent;
public record OnGameEnd : IGameEvent;
public record OnTeamWin ( Team team ) : IGameEvent;

public sealed class GameSystemManager : GameObjectSystem<GameSystemManager>, ISceneEvent<ISceneStartup>
{
	/// <summary>
	/// Synced from the host; starts as the fortwars gamemode resource.
	/// </summary>
	[Sync( SyncFlags.FromHost )] public GamemodeResource CurrentGamemodeResource { get; set; } = ResourceLibrary.Get<GamemodeResource>( "gamemodes/fortwars.gamemode" );

	[Sync( SyncFlags.FromHost )] public MapInfo MapInfo { get; set; }

	[ConVar( "fw.dedi.mapoverride" )]
	public static string DedicatedMapOverride { get; set; }

	public GameSystemManager( Scene scene ) : base( scene )
	{
		// Runs SpawnCore at the SceneLoaded stage, with order 10.
		Listen( Stage.SceneLoaded, 10, SpawnCore, "GameSystemManager" );
	}

	public void SetGamemode( GamemodeResource resource )
	{
		// An unchanged resource returns before logging; a null one is logged but leaves the
		// current gamemode in place.
		if ( CurrentGamemodeResource == resource ) return;

		Log.Info( $"{CurrentGamemodeResource} -> {resource}" );

		if ( resource is null ) return;

		CurrentGamemodeResource = resource;
	}

	public void SetMapInfo( MapInfo mapInfo )
	{
		if ( MapInfo == mapInfo || mapInfo is null ) return;

		Log.Info( $"{MapInfo} -> {mapInfo}" );

		if ( mapInfo is null ) return;

		MapInfo = mapInfo;
	}

	public static MapInfo GetMapInfo()
	{
		// Yields null when there is no Current instance.
		return Current?.MapInfo;
	}

	private void SpawnCore()
	{
		// Not loading or version change
		if ( Scene.GetAll<GameSystem>().Any() || Scene.IsEditor || Scene.GetAll<MainMenu>().Any() || Scene.GetAll<LoadBlocker>().Any() )
		{
			return;
		}

		// Only the host spawns the core, and NetworkSpawn carries it to clients.
		if ( !Networking.IsHost )
		{
			return;
		}

		var core = GameObject.Clone( "prefabs/core.prefab" );
		core.NetworkSpawn();
		// Gives the camera found under the core its own networked object.
		core.Components.Get<CameraComponent>( FindMode.InChildren ).GameObject.NetworkMode = NetworkMode.Object;
	}

	public void LoadMap( MapInfo mapInfo )
	{
		Log.Info( $"Loading map: {mapInfo}" );
		// Map info is stored before the scene change, so MapInfo already names the new map.
		SetMapInfo( mapInfo );

		var options = new SceneLoadOptions();
		options.SetScene( mapInfo.MapScene );
		// Not additive, so the map scene replaces the current scene and its objects.
		options.IsAdditive = false;
		Game.ChangeScene( options );
	}
	
	void ISceneStartup.OnHostInitialize()
	{
		if ( !Sandbox.Application.IsDedicatedServer ) return;

		Log.Info( "Welcome to the Fortwars! This is a Dedicated Server." );

		// The first map whose MapName equals the override wins.
		var mapInfo = ResourceLibrary.GetAll<MapInfo>()
		                             .FirstOrDefault( x => x.MapName == DedicatedMapOverride );

		if ( mapInfo is not null )
		{
			Log.Info( $"Map Override: {mapInfo}" );
			LoadMap( mapInfo );

			return;
		}

		Log.Warning( $"Map Override: {DedicatedMapOverride} not found!" );

		// Lists every known map so the operator can see which names are valid.
		foreach ( var map in ResourceLibrary.GetAll<MapInfo>() )
		{
			Log.Warning( $"Valid Map: {map}" );
		}

		var firstMap = ResourceLibrary.Get<MapInfo>( "maps/data/main.mapinfo" );
		Log.Info( $"Loading first map: {firstMap}" );

		// If the fallback resource is missing, no map is loaded.
		if ( firstMap is not null )
			LoadMap( firstMap );
	}
}

/// <summary>
/// Used by the GameSystemManager to stop it from running GameSystems until we're actually playing
/// </summary>
public sealed class LoadBlocker : Component;
