/*
 * Builds an escape-toggled pause panel with resume, server list, review, leaderboard, about,
 * settings and main menu buttons, and runs a stat leaderboard query. OnUpdate flips Visible on
 * each escape press, and BuildHash folds that flag together with the leaderboard and filter state
 * so the panel rebuilds when any of them changes. OnStart runs FetchLeaderboard once;
 * ChangeStatType and ChangeSortBy then rerun it with the stored sort, country and friends values,
 * which FetchLeaderboard records on every call. GetStatName maps CurrentStat to the stat key the
 * query uses, while the string helpers and FormatStatValue turn state and values into display
 * text.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox.Modals;
using Sandbox.Services;
using Sandbox.UI;
using Sandbox.Utility;

namespace Fortwars;

public class PauseMenu : PanelComponent
{
	public bool Visible { get; set; } = false;
	[Property] public SceneFile MenuScene { get ;set;}
	public bool ShowAboutMenu { get; set; } = false;
	public bool ShowLeaderboard { get; set; } = false;
	/// <summary>
	/// Set true for the span of the awaited refresh in FetchLeaderboard, and hashed by BuildHash so
	/// the panel rebuilds when it flips.
	/// </summary>
	public bool FetchingLeaderboard { get; set; } = false;

	/// <summary>
	/// Replaced on each FetchLeaderboard call; null until OnStart runs the first fetch.
	/// </summary>
	public Leaderboards.Board2 Leaderboard { get; set; } = null;

	/// <summary>
	/// Declaration order matters: ChangeSortBy cycles through these values in enum order, wrapping
	/// from AllTime back to Day.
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
	}
	public SortBy CurrentSortBy {get; set; } = SortBy.AllTime;
	public StatType CurrentStat { get; set; } = StatType.Kills;
	public bool Country { get; set; } = false;
	public bool Friends { get; set; } = false;

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		// Hiding only changes opacity, so the buttons below are still built while Visible is
		// false.
		builder.AddAttribute( 1, "style", "opacity: " + (Visible ? "1" : "0") + ";" );
		builder.AddMarkupContent( 2, "<div class=\"title\">Fortwars</div>" );

		builder.OpenElement( 3, "div", null );
		builder.AddAttribute( 4, "class", "buttons" );

		builder.OpenElement( 5, "div", null );
		builder.AddAttribute( 6, "class", "button" );
		builder.AddAttribute( 7, "onclick", () => { Visible = false; } );
		builder.AddContent( 8, " Resume " );
		builder.CloseElement();

		builder.OpenElement( 10, "div", null );
		builder.AddAttribute( 11, "class", "button" );
		builder.AddAttribute( 12, "onclick", () =>
		{
			var config = new ServerListConfig( Game.Ident, null );
			Game.Overlay.ShowServerList( ref config );
		} );
		builder.AddContent( 13, " Servers " );
		builder.CloseElement();

		builder.OpenElement( 15, "div", null );
		builder.AddAttribute( 16, "class", "button" );
		// Package.Fetch returns a task, and reading Result waits for it to finish before the modal
		// opens.
		builder.AddAttribute( 17, "onclick", () => { Game.Overlay.ShowReviewModal( Package.Fetch( Game.Ident, false )?.Result ); } );
		builder.AddContent( 18, " Review " );
		builder.CloseElement();

		builder.OpenElement( 20, "div", null );
		builder.AddAttribute( 21, "class", "button" );
		builder.AddAttribute( 22, "onclick", () => { ShowLeaderboard = !ShowLeaderboard; } );
		builder.AddContent( 23, " Leaderboards " );
		builder.CloseElement();

		builder.OpenElement( 25, "div", null );
		builder.AddAttribute( 26, "class", "button" );
		builder.AddAttribute( 27, "onclick", () => { ShowAboutMenu = !ShowAboutMenu; } );
		builder.AddContent( 28, " About " );
		builder.CloseElement();

		builder.OpenElement( 30, "div", null );
		builder.AddAttribute( 31, "class", "button" );
		builder.AddAttribute( 32, "onclick", () => { Game.Overlay.ShowSettingsModal( "" ); } );
		builder.AddContent( 33, " Settings " );
		builder.CloseElement();

		builder.OpenElement( 35, "div", null );
		builder.AddAttribute( 36, "class", "button" );
		builder.AddAttribute( 37, "onclick", () => BackToMenu() );
		builder.AddContent( 38, " Main Menu " );
		builder.CloseElement();

		builder.CloseElement();

		if ( ShowAboutMenu )
		{
			builder.OpenElement( 39, "div", null );
			builder.AddAttribute( 40, "class", "about" );
			builder.AddMarkupContent( 41, "<label>Fortwars is a FPS Game Mode that consists of teams fighting for control of the ball while building forts out of props to provide cover.</label>" );
			builder.AddMarkupContent( 42, "<label>Fortwars is an easy to learn Game Mode and has a surprising amount of strategic depth as well. Climb the scoreboard by killing enemies, retrieve the ball for your team, and destroy those bases to win the game!</label>" );
			builder.AddMarkupContent( 43, "<label>Build mode: 5 min</label>" );
			builder.AddMarkupContent( 44, "<label>Fight mode: 10 min</label>" );
			builder.AddMarkupContent( 45, "<label>Ball time held to win: 5 min</label>" );

			builder.OpenElement( 46, "div", null );
			builder.AddAttribute( 47, "class", "close" );
			builder.AddAttribute( 48, "onclick", () => { ShowAboutMenu = false; } );
			builder.AddContent( 49, "close" );
			builder.CloseElement();

			builder.CloseElement();
		}

		// The nested Leaderboard panel exists only while the toggle is on; its full-size wrapper
		// sets pointer-events to none.
		if ( ShowLeaderboard )
		{
			builder.OpenElement<Leaderboard>( 50, null );
			builder.AddAttribute( 51, "style", "position: absolute; width: 100%; height: 100%; align-items: center; justify-content: center; pointer-events: none;" );
			builder.CloseElement();
		}

		builder.CloseElement();
	}

	protected override void OnUpdate()
	{
		if ( Input.EscapePressed )
		{
			Visible = !Visible;
			// Clearing the flag consumes the press, so a single escape toggles the menu only once.
			Input.EscapePressed = false;
		}
	}

	protected override void OnStart()
	{
		FetchLeaderboard();
	}

	public void BackToMenu()
	{
		Networking.Disconnect();
		Game.ActiveScene.Load( MenuScene );
	}

	public bool IsMe(Leaderboards.Board2.Entry entry)
	{
		// Matches only the entry whose Steam ID equals the local player's.
		return entry.SteamId == Steam.SteamId;
	}

	/// <summary>
	/// Being async void, callers cannot await it, so ChangeStatType and ChangeSortBy return before
	/// the refresh ends; FetchingLeaderboard tracks completion instead.
	/// </summary>
	public async void FetchLeaderboard(SortBy sortBy = SortBy.AllTime, bool country = false, bool friends = false)
	{
		FetchingLeaderboard = true;
		// The stat key comes from CurrentStat, so it must already hold the wanted stat before this
		// call.
		Leaderboard = Sandbox.Services.Leaderboards.GetFromStat( GetStatName() );
		Leaderboard.MaxEntries = 100;
		

		if( country )
		{
			// Country filtering is only switched on here and is never switched off explicitly.
			Leaderboard.SetCountryAuto();
		}
		
		Leaderboard.SetFriendsOnly( friends );
		// Stored before the await, so a following ChangeStatType or ChangeSortBy reuses these
		// filters.
		CurrentSortBy = sortBy;
		Friends = friends;
		Country = country;
		switch ( sortBy )
		{
			case SortBy.Day:
				Leaderboard.FilterByDay();
				break;
			case SortBy.Week:
				Leaderboard.FilterByWeek();
				break;
			case SortBy.Month:
				Leaderboard.FilterByMonth();
				break;
			case SortBy.Year:
				Leaderboard.FilterByYear();
				break;
			case SortBy.AllTime:
			// AllTime, and any value without a case, applies no time filter.
			default:
				break;
		}
		await Leaderboard.Refresh();
		FetchingLeaderboard = false;
	}
	
	public void ChangeStatType(StatType statType)
	{
		// Returning on an unchanged stat avoids starting a redundant refresh.
		if ( CurrentStat == statType )
			return;
		CurrentStat = statType;
		FetchLeaderboard(CurrentSortBy, Country, Friends);
	}

	public string CurrentStatString()
	{
		return CurrentStat switch
		{
			StatType.Kills => "Kills",
			StatType.Wins => "Total Wins",
			StatType.ClassicModeWins => "Classic Mode Wins",
			StatType.DeathmatchWins => "Deathmatch Wins",
			StatType.TeamDeathmatchWins => "Team Deathmatch Wins",
			StatType.BallTime => "Ball Time",
			_ => "Kills"
		};
	}

	public string GetStatName()
	{
		// These are the stat keys passed to Leaderboards.GetFromStat; any value without a case
		// falls back to kills.
		return CurrentStat switch
		{
			StatType.Kills => "kills",
			StatType.Wins => "wins",
			StatType.ClassicModeWins => "OG-wins",
			StatType.DeathmatchWins => "DM-wins",
			StatType.TeamDeathmatchWins => "TDM-wins",
			StatType.BallTime => "ball-time",
			_ => "kills"
		};
	}

	public void ChangeSortBy()
	{
		var sortModes = Enum.GetValues(typeof(SortBy)).Cast<SortBy>().ToList();
		// From Year (index 3), idx is 4, which gives AllTime; from AllTime, idx is 5 and 5 % 5 =
		// 0, which wraps to Day.
		var idx = sortModes.IndexOf(CurrentSortBy) + 1;
		var next = sortModes[idx % sortModes.Count];

		FetchLeaderboard(next, Country, Friends);
	}

	public string CurrentSortByString()
	{
		return CurrentSortBy switch
		{
			SortBy.Day => "Day",
			SortBy.Week => "Week",
			SortBy.Month => "Month",
			SortBy.Year => "Year",
			SortBy.AllTime => "All Time",
			_ => "All Time"
		};
	}

	[Description("the hash determines if the system should be rebuilt. If it changes, it will be rebuilt")]
	protected override int BuildHash()
	{
		var hash = new HashCode();
		// Includes the raw escape flag as well as Visible, so a press alone changes the hash.
		hash.Add( Input.EscapePressed );
		hash.Add( Visible );
		hash.Add( ShowAboutMenu );
		hash.Add( ShowLeaderboard );
		// Uses the entry count rather than the entries, so a refresh that returns the same count
		// changes the hash only through FetchingLeaderboard flipping.
		hash.Add( Leaderboard?.Entries?.Count() );
		hash.Add( FetchingLeaderboard );
		hash.Add( CurrentSortBy );
		hash.Add( Country );
		hash.Add( Friends );
		hash.Add( CurrentStat );
		return hash.ToHashCode();
	}

	public string FormatStatValue(double value, StatType statType)
	{
		if ( statType == StatType.BallTime )
		{
			// The cast truncates toward zero: 3725.9 gives 1h 02m 05s, 65 gives 1m 05s and 42
			// gives 42s.
			int totalSeconds = (int)value;
			int hours = totalSeconds / 3600;
			int minutes = (totalSeconds % 3600) / 60;
			int seconds = totalSeconds % 60;

			if ( hours > 0 )
				return $"{hours}h {minutes:00}m {seconds:00}s";
			else if ( minutes > 0 )
				return $"{minutes}m {seconds:00}s";
			else
				return $"{seconds}s";
		}
		// Every stat other than BallTime uses default double formatting.
		return value.ToString();
	}
}
