// Stand-in for the engine's network connections and Steam ids.
namespace Sandbox;

public struct SteamId : IEquatable<SteamId>
{
	public long Value { get; }

	public SteamId( long value ) { Value = value; }

	public bool Equals( SteamId other ) => Value == other.Value;
	public override bool Equals( object obj ) => obj is SteamId s && Equals( s );
	public override int GetHashCode() => Value.GetHashCode();
	public override string ToString() => Value.ToString();
}

/// <summary>
/// One process: the local connection is the host and is fixed; others join through the host command `join`.
/// </summary>
public class Connection
{
	static readonly List<Connection> joined = new();

	/// <summary>The local player. Its SteamId is fixed and belongs to no developer.</summary>
	public static Connection Local { get; } = new( "Player", 76561190000000001 );
	public static Connection Host => Local;

	/// <summary>The local connection (unless this is a dedicated server), then every joined one.</summary>
	public static IReadOnlyList<Connection> All =>
		(Application.IsDedicatedServer ? joined : joined.Prepend( Local )).ToList();

	public string DisplayName { get; }
	public SteamId SteamId { get; }
	public float Ping { get; internal set; }

	internal Connection( string name, long steamId )
	{
		DisplayName = name;
		SteamId = new SteamId( steamId );
	}

	/// <summary>Host facing: a connection joins and every network listener of the active scene hears of it.</summary>
	public static Connection Join( string name, long steamId )
	{
		var conn = new Connection( name, steamId );
		joined.Add( conn );
		foreach ( var listener in Game.ActiveScene?.GetAllComponents<Component.INetworkListener>().ToList() ?? new() )
			listener.OnActive( conn );
		return conn;
	}

	public void Kick( string reason )
	{
		joined.Remove( this );
		EngineHost.Output.WriteLine( $"[kick] {DisplayName} ({SteamId}): {reason}" );
	}

	public override string ToString() => $"{DisplayName} ({SteamId})";

	internal static void Reset() => joined.Clear();
}
