// Stand-in for the engine host: prefab and scene registries, the frame loop and test reset.
using System.IO;
using System.Threading;

namespace Sandbox;

public static class EngineHost
{
	static readonly Dictionary<string, GameObject> prefabs = new( StringComparer.OrdinalIgnoreCase );
	static readonly Dictionary<string, Action<Scene>> scenes = new( StringComparer.OrdinalIgnoreCase );
	static readonly Queue<Action> pendingLoads = new();
	static bool busy;

	/// <summary>Where log lines, played sounds and UI dumps are written.</summary>
	public static TextWriter Output { get; set; } = Console.Out;

	/// <summary>The prefab root registered under path (created empty on first use); it is in no scene and gets no lifecycle.</summary>
	public static GameObject Prefab( string path )
	{
		if ( !prefabs.TryGetValue( path, out var prefab ) )
			prefabs[path] = prefab = new GameObject( null, Path.GetFileNameWithoutExtension( path ) );
		return prefab;
	}

	internal static GameObject FindPrefab( string path ) => path is not null && prefabs.TryGetValue( path, out var p ) ? p : null;
	internal static IEnumerable<GameObject> AllPrefabs() => prefabs.Values.ToList();

	/// <summary>Code that fills a scene when the scene file at path is loaded.</summary>
	public static void RegisterScene( string path, Action<Scene> build ) => scenes[path] = build;
	internal static Action<Scene> FindScene( string path ) => path is not null && scenes.TryGetValue( path, out var b ) ? b : null;

	/// <summary>Loads the registered scene into the active scene.</summary>
	public static Scene LoadScene( string path )
	{
		var scene = Game.ActiveScene;
		scene.Load( path, false );
		return scene;
	}

	/// <summary>Runs a load now, or right after the current load or frame.</summary>
	internal static void RunOrQueue( Action load )
	{
		pendingLoads.Enqueue( load );
		if ( busy ) return;
		busy = true;
		try
		{
			while ( pendingLoads.Count > 0 ) pendingLoads.Dequeue()();
		}
		finally { busy = false; }
	}

	/// <summary>Runs frames of at most 0.05 s of game time until seconds have passed.</summary>
	public static void Tick( float seconds )
	{
		var previous = SynchronizationContext.Current;
		SynchronizationContext.SetSynchronizationContext( Timers.Context );
		try
		{
			for ( var left = (double)seconds; left > 1e-6; left -= 0.05 )
				Frame( (float)Math.Min( 0.05, left ) );
		}
		finally { SynchronizationContext.SetSynchronizationContext( previous ); }
	}

	static void Frame( float dt )
	{
		var scene = Game.ActiveScene;
		Time.Delta = RealTime.Delta = dt;
		Time.now = Math.Round( Time.now + dt, 6 );
		RealTime.now = Math.Round( RealTime.now + dt, 6 );

		busy = true;
		try
		{
			scene.RunStage( GameObjectSystem.Stage.StartUpdate );
			foreach ( var stage in scene.systems.OfType<Component.ISceneStage>().ToList() ) Lifecycle.Safe( stage.Start );

			var list = scene.Components.GetAll<Component>( FindMode.EnabledInSelfAndDescendants ).Where( c => c.activeState ).ToList();
			foreach ( var c in list )
			{
				if ( c.started || !c.Active ) continue;
				c.started = true;
				Lifecycle.Safe( c.CallStart );
			}

			Each( list, c => c.CallUpdate() );
			scene.RunStage( GameObjectSystem.Stage.StartFixedUpdate );
			Each( list, c => c.CallFixedUpdate() );
			Lifecycle.Safe( () => ScenePhysics.Step( scene, dt ) );
			scene.RunStage( GameObjectSystem.Stage.FinishFixedUpdate );
			Each( list, c => c.EngineFrame() );
			Each( list, c => c.CallPreRender() );

			Timers.Run();
			scene.RunStage( GameObjectSystem.Stage.FinishUpdate );
			Lifecycle.ProcessDestroys();
			Input.EndFrame();
		}
		finally { busy = false; }

		RunOrQueue( () => { } );
	}

	static void Each( List<Component> list, Action<Component> call )
	{
		foreach ( var c in list )
			if ( c.started && c.Active && c.activeState ) Lifecycle.Safe( () => call( c ) );
	}

	/// <summary>Fresh state for tests: a new empty active scene, clocks at 0 and the services reset; registrations are kept.</summary>
	public static void Reset()
	{
		Time.now = RealTime.now = 0;
		Time.Delta = RealTime.Delta = 0;
		Timers.Reset();
		Lifecycle.Reset();
		pendingLoads.Clear();
		busy = false;
		Connection.Reset();
		Input.Reset();
		Sandbox.Services.Stats.Reset();
		Networking.Reset();
		Game.ActiveScene = null;
		_ = Game.ActiveScene;
	}
}
