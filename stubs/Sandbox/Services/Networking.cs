// Stand-in for the engine's networking and lobby list.
namespace Sandbox.Network
{
	public struct LobbyInformation
	{
		public ulong LobbyId { get; set; }
		public ulong OwnerId { get; set; }
		public string Name { get; set; }
		public string Map { get; set; }
		public int Members { get; set; }
		public int MaxMembers { get; set; }
	}
}

namespace Sandbox
{
	using Sandbox.Network;

	/// <summary>One process and it is the host. Lobbies are a plain list the host adds to.</summary>
	public static class Networking
	{
		static readonly List<LobbyInformation> lobbies = new();

		public static bool IsHost => true;

		public static Task<List<LobbyInformation>> QueryLobbies() => Task.FromResult( lobbies.ToList() );

		/// <summary>Host facing (`lobby add`).</summary>
		public static void AddLobby( LobbyInformation lobby ) => lobbies.Add( lobby );

		public static void Connect( ulong lobbyId ) => EngineHost.Output.WriteLine( $"[network] connect to lobby {lobbyId}" );

		/// <summary>Leaves the session: the joined connections are gone with it.</summary>
		public static void Disconnect()
		{
			EngineHost.Output.WriteLine( "[network] disconnect" );
			Connection.Reset();
		}

		internal static void Reset() => lobbies.Clear();
	}
}
