// Stand-in for the engine's Game static (active scene, scene changes, overlay) and SceneLoadOptions.
namespace Sandbox;

public static class Game
{
	static Scene activeScene;

	/// <summary>The scene the host runs; created empty on first use.</summary>
	public static Scene ActiveScene
	{
		get
		{
			if ( activeScene is null )
			{
				activeScene = new Scene( false );
				activeScene.CreateSystems();
			}
			return activeScene;
		}
		internal set => activeScene = value;
	}

	public static bool IsEditor => false;
	public static Random Random { get; } = new();
	public static string Ident => "local.game";

	public static void ChangeScene( SceneLoadOptions options ) => ActiveScene.Load( options.Scene?.ResourcePath, options.IsAdditive );

	public static void Close() => EngineHost.Output.WriteLine( "[game] close" );

	/// <summary>Modal windows; here each just writes a line.</summary>
	public static class Overlay
	{
		public static void ShowSettingsModal( string page ) => EngineHost.Output.WriteLine( $"[overlay] settings {page}" );
		public static void ShowServerList( ref Sandbox.Modals.ServerListConfig config ) => EngineHost.Output.WriteLine( "[overlay] server list" );
		public static void ShowReviewModal( Package package ) => EngineHost.Output.WriteLine( $"[overlay] review {package?.FullIdent}" );
	}
}

public class SceneLoadOptions
{
	internal SceneFile Scene { get; private set; }
	public bool IsAdditive { get; set; }
	public void SetScene( SceneFile scene ) => Scene = scene;
}
