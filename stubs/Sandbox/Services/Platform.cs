// Stand-in for the engine's platform services: packages, application, launch arguments, clipboard, Steam friends, server list and mixers.
namespace Sandbox
{
	public class Package
	{
		public string FullIdent { get; private set; }

		/// <summary>
		/// Makes no request and never fails: partial is ignored and the package only carries the
		/// given ident, while the engine fetches real package data from its backend.
		/// </summary>
		public static Task<Package> Fetch( string ident, bool partial ) => Task.FromResult( new Package { FullIdent = ident } );
	}

	public static class Application
	{
		/// <summary>Host facing: a dedicated server has no local player.</summary>
		public static bool IsDedicatedServer { get; set; }
	}

	public static class LaunchArguments
	{
		public static string Map { get; set; }
	}

	public static class Clipboard
	{
		internal static string Text { get; private set; }

		public static void SetText( string text ) => Text = text;
	}

	public struct Friend
	{
		public long Id { get; }

		public Friend( long steamId ) { Id = steamId; }

		public bool IsMe => Id == Connection.Local.SteamId.Value;
	}
}

namespace Sandbox.Utility
{
	public static class Steam
	{
		public static long SteamId => Connection.Local.SteamId.Value;
	}
}

namespace Sandbox.Modals
{
	public struct ServerListConfig
	{
		public string GamePackageFilter { get; set; }
		public string MapPackageFilter { get; set; }

		public ServerListConfig( string gameIdent, string mapIdent )
		{
			GamePackageFilter = gameIdent;
			MapPackageFilter = mapIdent;
		}
	}
}

namespace Sandbox.Audio
{
	public class Mixer
	{
		static readonly Dictionary<string, Mixer> mixers = new( StringComparer.OrdinalIgnoreCase );

		public string Name { get; private set; }

		public static Mixer FindMixerByName( string name )
		{
			if ( !mixers.TryGetValue( name, out var mixer ) ) mixers[name] = mixer = new Mixer { Name = name };
			return mixer;
		}
	}
}
