// Stand-in for the engine's stats and leaderboards service, kept in memory.
namespace Sandbox.Services;

public static class Stats
{
	internal record struct Record( string Name, long SteamId, string DisplayName, double Amount, DateTime Time );

	internal static readonly List<Record> Records = new();

	/// <summary>Records an amount for the local player.</summary>
	public static void Increment( string name, double amount )
	{
		var local = Connection.Local;
		Records.Add( new Record( name, local.SteamId.Value, local.DisplayName, amount, DateTime.UtcNow ) );
	}

	internal static void Reset() => Records.Clear();
}

public static class Leaderboards
{
	public static Board2 GetFromStat( string stat ) => new( stat );

	/// <summary>
	/// A board over one stat: per player the sum of its records (or the largest), highest first, ranked
	/// from 1. Date filters keep records of the last day, week, month or year. Entries is null until
	/// Refresh.
	/// </summary>
	public class Board2
	{
		public record struct Entry( long Rank, string DisplayName, double Value, long SteamId );

		readonly string stat;
		bool max, friendsOnly;
		TimeSpan? window;

		public int MaxEntries { get; set; } = 50;
		public IEnumerable<Entry> Entries { get; private set; }

		internal Board2( string stat ) { this.stat = stat; }

		public void SetAggregationMax() => max = true;
		public void SetSortDescending() { }
		public void SetCountryAuto() { }

		/// <summary>Nobody has friends here, so a friends-only board holds the local player alone.</summary>
		public void SetFriendsOnly( bool friendsOnly ) => this.friendsOnly = friendsOnly;

		public void FilterByDay() => window = TimeSpan.FromDays( 1 );
		public void FilterByWeek() => window = TimeSpan.FromDays( 7 );
		public void FilterByMonth() => window = TimeSpan.FromDays( 30 );
		public void FilterByYear() => window = TimeSpan.FromDays( 365 );

		public Task Refresh()
		{
			var since = window is { } w ? DateTime.UtcNow - w : DateTime.MinValue;
			Entries = Stats.Records
				.Where( r => r.Name == stat && r.Time >= since && (!friendsOnly || r.SteamId == Connection.Local.SteamId.Value) )
				.GroupBy( r => r.SteamId )
				.Select( g => (g.Key, g.Last().DisplayName, Value: max ? g.Max( r => r.Amount ) : g.Sum( r => r.Amount )) )
				.OrderByDescending( x => x.Value )
				.Take( MaxEntries )
				.Select( ( x, i ) => new Entry( i + 1, x.DisplayName, x.Value, x.Key ) )
				.ToList();
			return Task.CompletedTask;
		}
	}
}
