// Stand-in for the engine's per-scene GameObjectSystem and the scene startup interfaces.
namespace Sandbox;

/// <summary>One instance per scene of every non-abstract subclass, created with the scene (ctor(Scene)).</summary>
public abstract class GameObjectSystem
{
	public enum Stage
	{
		SceneLoaded,
		StartUpdate,
		StartFixedUpdate,
		FinishFixedUpdate,
		FinishUpdate,
	}

	public Scene Scene { get; }

	protected GameObjectSystem( Scene scene ) => Scene = scene;

	/// <summary>Calls function at that stage of every frame (or, for SceneLoaded, after every load), lowest order first.</summary>
	public void Listen( Stage stage, int order, Action function, string debugName ) => Scene.listeners.Add( (stage, order, function, debugName) );
}

public abstract class GameObjectSystem<T> : GameObjectSystem where T : GameObjectSystem<T>
{
	protected GameObjectSystem( Scene scene ) : base( scene ) { }

	/// <summary>The instance of the active scene.</summary>
	public static T Current => Game.ActiveScene?.GetSystem<T>();
}

public interface ISceneStartup
{
	/// <summary>Called on the host after a scene is loaded.</summary>
	void OnHostInitialize() { }
}

/// <summary>Lists the scene event interface a system handles.</summary>
public interface ISceneEvent<T> : ISceneStartup
{
}
