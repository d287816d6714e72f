// Stand-in for the engine's Scene: the root GameObject of a world, with its systems and queries.
using System.Reflection;

namespace Sandbox;

public class Scene : GameObject
{
	internal readonly List<GameObjectSystem> systems = new();
	internal readonly List<(GameObjectSystem.Stage Stage, int Order, Action Action, string Name)> listeners = new();
	NavMesh navMesh;
	bool hostStarted;

	internal Scene( bool createSystems ) : base( null, "Scene" )
	{
		if ( createSystems ) CreateSystems();
	}

	public bool IsEditor => false;
	public CameraComponent Camera => GetAllComponents<CameraComponent>().FirstOrDefault();
	public SceneTrace Trace => new SceneTrace( this );
	public NavMesh NavMesh => navMesh ??= new NavMesh( this );

	/// <summary>Enabled components of type T anywhere in the scene.</summary>
	public IEnumerable<T> GetAllComponents<T>() => Components.GetAll<T>( FindMode.EnabledInSelfAndDescendants );
	public IEnumerable<T> GetAll<T>() => GetAllComponents<T>();

	public T GetSystem<T>() where T : GameObjectSystem => systems.OfType<T>().FirstOrDefault();

	/// <summary>Loads the scene file's registered content into this scene (see EngineHost.RegisterScene).</summary>
	public void Load( SceneFile file ) => Load( file?.ResourcePath, false );

	/// <summary>Runs now, or right after the current load or frame. An unregistered path only logs a warning.</summary>
	internal void Load( string path, bool additive ) => EngineHost.RunOrQueue( () =>
	{
		if ( EngineHost.FindScene( path ) is { } build ) DoLoad( build, additive );
		else Log.Warning( $"Scene not found: {path}" );
	} );

	void DoLoad( Action<Scene> build, bool additive )
	{
		if ( !additive )
		{
			foreach ( var child in Children.ToList() ) Lifecycle.DestroyNow( child );
		}

		Lifecycle.Safe( () => build( this ) );
		// The host starts once, with its first full load; a later load (a map change) does not start it again.
		if ( !additive && !hostStarted )
		{
			hostStarted = true;
			foreach ( var startup in systems.OfType<ISceneStartup>().ToList() ) Lifecycle.Safe( startup.OnHostInitialize );
		}
		RunStage( GameObjectSystem.Stage.SceneLoaded );

		var targets = GetAllComponents<Component.INetworkListener>().ToList();
		foreach ( var connection in Connection.All.ToList() )
		{
			foreach ( var listener in targets )
				Lifecycle.Safe( () => listener.OnActive( connection ) );
		}
	}

	internal void RunStage( GameObjectSystem.Stage stage )
	{
		foreach ( var l in listeners.Where( x => x.Stage == stage ).OrderBy( x => x.Order ).ToList() )
			Lifecycle.Safe( l.Action );
	}

	static List<Type> systemTypes;

	internal void CreateSystems()
	{
		systemTypes ??= FindSystemTypes();
		foreach ( var type in systemTypes )
			Lifecycle.Safe( () => systems.Add( (GameObjectSystem)Activator.CreateInstance( type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, [this], null ) ) );
	}

	/// <summary>Every non-abstract GameObjectSystem in the loaded assemblies and the ones they reference.</summary>
	static List<Type> FindSystemTypes()
	{
		var engine = typeof( Scene ).Assembly;
		var assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
		foreach ( var asm in assemblies.ToList() )
		{
			foreach ( var name in asm.GetReferencedAssemblies() )
			{
				if ( assemblies.Any( a => a.GetName().Name == name.Name ) ) continue;
				try
				{
					var loaded = Assembly.Load( name );
					if ( loaded.GetReferencedAssemblies().Any( r => r.Name == engine.GetName().Name ) ) assemblies.Add( loaded );
				}
				catch ( Exception ) { }
			}
		}

		return assemblies
			.Where( a => a == engine || a.GetReferencedAssemblies().Any( r => r.Name == engine.GetName().Name ) )
			.SelectMany( a => { try { return a.GetTypes(); } catch ( ReflectionTypeLoadException e ) { return e.Types.Where( t => t is not null ); } } )
			.Where( t => !t.IsAbstract && typeof( GameObjectSystem ).IsAssignableFrom( t ) )
			.ToList();
	}
}
