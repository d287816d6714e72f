/*
 * Backs a leaderboard panel by building a stats leaderboard query from the panel's selected stat,
 * time window, country and friends options, then refreshing it asynchronously. FetchLeaderboard is
 * the one path that builds a Board. ChangeStatType, ChangeSortBy and the first tree render all
 * call it, passing the stored options so only one setting changes at a time. FetchingLeaderboard
 * stays true while a refresh is pending. BuildHash combines it with the entry count and every
 * option so the panel re-renders when any of them changes. Helper methods map the enums to display
 * labels and stat names, and format values for display.
 */
using Sandbox;
using Sandbox.Services;
using Sandbox.UI;
using Sandbox.Utility;
using System;
using System.Linq;
using static Sandbox.Services.Leaderboards;

namespace Fortwars;

public partial class Leaderboard : Panel
{
    /// <summary>
    /// ChangeSortBy steps through these values in declaration order, wrapping from AllTime back to
    /// Day, so reordering them changes the cycle.
    /// </summary>
    public enum SortBy
    {
        Day,
        Week,
        Month,
        Year,
        AllTime
    }

    public enum StatType
    {
        Kills,
        Wins,
        ClassicModeWins,
        DeathmatchWins,
        TeamDeathmatchWins,
        BallTime,
        ZombiesKilled,
        ZombiesWavesPassed
    }

    /// <summary>
    /// A new query object is assigned on each fetch, so this is null until the first fetch runs.
    /// </summary>
    public Board2 Board { get; set; }
    
    [DefaultValue(SortBy.AllTime)]
    public SortBy CurrentSortBy { get; set; } = SortBy.AllTime;
    
    [DefaultValue(StatType.Kills)]
    public StatType CurrentStat { get; set; } = StatType.Kills;
    
    public bool Country { get; set; }
    
    public bool Friends { get; set; }
    
    /// <summary>
    /// True from the start of FetchLeaderboard until its Refresh completes; it is part of
    /// BuildHash, so the panel re-renders when a fetch starts and ends.
    /// </summary>
    public bool FetchingLeaderboard { get; set; } = false;
    
    // check if entry is my own entry
    public bool IsMe(Board2.Entry entry)
    {
        return entry.SteamId == Steam.SteamId;
    }

    // check if current sort by is the same as the given one
    public bool IsSorted(SortBy sortBy)
    {
        return CurrentSortBy == sortBy;
    }

    /// <summary>
    /// The chosen sort and filter options are stored before the await, so the UI shows the new
    /// selection while entries are still loading.
    /// </summary>
    public async void FetchLeaderboard(SortBy sortBy = SortBy.AllTime, bool country = false, bool friends = false)
    {
        FetchingLeaderboard = true;
        Board = Sandbox.Services.Leaderboards.GetFromStat(GetStatName());
        

        // Only this stat asks for max aggregation; every other stat keeps the query's default.
        if (CurrentStat == StatType.ZombiesWavesPassed)
        {
            Board.SetAggregationMax();
        }

        Board.SetSortDescending();
        Board.MaxEntries = 100;

        // When country is false, no country call is made on the new query.
        if (country)
        {
            Board.SetCountryAuto();
        }
        Board.SetFriendsOnly(friends);

        CurrentSortBy = sortBy;
        Friends = friends;
        Country = country;

        switch (sortBy)
        {
            case SortBy.Day:
                Board.FilterByDay();
                break;
            case SortBy.Week:
                Board.FilterByWeek();
                break;
            case SortBy.Month:
                Board.FilterByMonth();
                break;
            case SortBy.Year:
                Board.FilterByYear();
                break;
            // AllTime applies no date filter.
            case SortBy.AllTime:
                break;
        }

        await Board.Refresh();
        FetchingLeaderboard = false;
    }

    public void ChangeStatType(StatType statType)
    {
        // Selecting the stat that is already shown returns early and starts no refetch.
        if (CurrentStat == statType)
        {
            return;
        }

        CurrentStat = statType;
        FetchLeaderboard(CurrentSortBy, Country, Friends);
    }

    public string CurrentStatString()
    {
        switch (CurrentStat)
        {
            case StatType.Kills:
                return "Kills";
            case StatType.Wins:
                return "Total Wins";
            case StatType.ClassicModeWins:
                return "Classic Mode Wins";
            case StatType.DeathmatchWins:
                return "Deathmatch Wins";
            case StatType.TeamDeathmatchWins:
                return "Team Deathmatch Wins";
            case StatType.BallTime:
                return "Ball Time";
            case StatType.ZombiesKilled:
                return "Total Zombies Killed";
            case StatType.ZombiesWavesPassed:
                return "Max Zombie Waves Survived";
        }

        // Only reached for a value outside the declared members.
        return "Kills";
    }

    public string GetStatName()
    {
        switch (CurrentStat)
        {
            case StatType.Kills:
                return "kills";
            case StatType.Wins:
                return "wins";
            case StatType.ClassicModeWins:
                return "OG-wins";
            case StatType.DeathmatchWins:
                return "DM-wins";
            case StatType.TeamDeathmatchWins:
                return "TDM-wins";
            case StatType.BallTime:
                return "ball-time";
            case StatType.ZombiesKilled:
                return "zombies_killed";
            case StatType.ZombiesWavesPassed:
                return "most_waves_survived"; // This needs to not be "aggregation = sum", as it is based on the max value of the player's most waves survived. Good luck.
        }

        return "kills";
    }

    public void ChangeSortBy()
    {
        // For example, from Year (index 3), (3 + 1) % 5 = 4 gives AllTime; from AllTime, (4 + 1) %
        // 5 = 0 wraps to Day.
        var entries = Enum.GetValues(typeof(SortBy)).Cast<SortBy>().ToList();
        var currentSortByIndex = entries.IndexOf(CurrentSortBy);
        var nextSortByIndex = (currentSortByIndex + 1) % entries.Count;
        var nextSortBy = entries[nextSortByIndex];

        FetchLeaderboard(nextSortBy, Country, Friends);
    }

    public string CurrentSortByString()
    {
        switch (CurrentSortBy)
        {
            case SortBy.Day:
                return "Day";
            case SortBy.Week:
                return "Week";
            case SortBy.Month:
                return "Month";
            case SortBy.Year:
                return "Year";
            case SortBy.AllTime:
                return "All Time";
        }

        return "All Time";
    }

    protected override void OnAfterTreeRender(bool firstTime)
    {
        base.OnAfterTreeRender(firstTime);

        if (firstTime)
        {
            // The first fetch uses the parameter defaults of all time, no country and no friends
            // filter, together with the current stat.
            FetchLeaderboard();
        }
    }

    public string FormatStatValue(double value, StatType statType)
    {
        if (statType == StatType.BallTime) // special case for ball time: format as time
        {
            // The cast drops fractional seconds. For example, 3725.9 becomes 3725, which gives 1h
            // 02m 05s; 65 gives 1m 05s; 42 gives 42s.
            var totalSeconds = (int)value;
            var hours = totalSeconds / 3600;
            var minutes = (totalSeconds % 3600) / 60;
            var seconds = totalSeconds % 60; 
            if (hours > 0)
            {
                return $"{hours}h {minutes:00}m {seconds:00}s";
            }
            else if (minutes > 0)
            {
                return $"{minutes}m {seconds:00}s";
            }
            else
            {
                return $"{seconds}s";
            }
        }

        // Other stats use the double's default string form.
        return value.ToString(); // just normal value
    }

    /// <summary>
    /// The null-conditional accesses let the hash be computed before the first fetch assigns a
    /// Board.
    /// </summary>
    protected override int BuildHash() => HashCode.Combine(Board?.Entries?.Count(), FetchingLeaderboard, CurrentSortBy, Country, Friends, CurrentStat);
}
