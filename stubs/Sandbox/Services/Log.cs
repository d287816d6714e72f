// Stand-in for the engine's log.
namespace Sandbox;

public static class Log
{
	/// <summary>
	/// Lines go to EngineHost.Output with a level prefix, where tests read them back; the engine's
	/// Log writes to its console instead.
	/// </summary>
	public static void Info( object message ) => EngineHost.Output.WriteLine( $"[info] {message}" );
	public static void Warning( object message ) => EngineHost.Output.WriteLine( $"[warning] {message}" );
	public static void Error( object message ) => EngineHost.Output.WriteLine( $"[error] {message}" );
}
