/*
 * Scoreboard for the Deathmatch and TDM game modes. It shows the kill target plus either the top
 * five players or the kill totals per team. BuildHash hashes the same scene data so the panel
 * rebuilds when scores change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.Diagnostics;
using Sandbox.UI;

namespace Fortwars;

public class DeathmatchPanel : Panel
{
	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		var mode = GameSystem.GetGamemode();
		var dm = mode as Deathmatch;
		var tdm = mode as TDM;
		// For any other mode, or no mode, nothing is built, not even the root element.
		if ( mode is null || !dm.IsValid() && !tdm.IsValid() )
			return;

		builder.OpenElement( 0, "root", null );
		builder.OpenElement( 1, "div", null );
		builder.AddAttribute( 2, "class", "deathmatch-board" );

		// The TDM branch runs only when the mode is not a valid Deathmatch.
		if ( dm.IsValid() )
		{
			builder.OpenElement( 3, "div", null );
			builder.AddAttribute( 4, "style", "font-size: 32px;" );
			builder.AddContent( 5, "Kills to win: " );
			builder.AddContent( 6, dm.KillsToWin );
			builder.CloseElement();
			builder.AddMarkupContent( 8, "<div>Top players</div>" );

			foreach ( var player in Players )
			{
				builder.OpenElement( 9, "div", null );
				builder.AddContent( 10, player.Network?.Owner?.DisplayName );
				builder.AddContent( 11, ": " );
				builder.AddContent( 12, player?.Kills );
				builder.CloseElement();
			}
		}
		else if ( tdm.IsValid() )
		{
			builder.OpenElement( 13, "div", null );
			builder.AddAttribute( 14, "style", "font-size: 32px;" );
			builder.AddContent( 15, "Kills to win: " );
			builder.AddContent( 16, tdm.KillsToWin );
			builder.CloseElement();
			builder.AddMarkupContent( 18, "<div>Top teams</div>" );

			foreach ( var team in TeamKills().OrderByDescending( x => x.Value ) )
			{
				string teamName = team.Key.ToString();
				builder.OpenElement( 19, "div", null );
				builder.AddContent( 20, teamName );
				builder.AddContent( 21, ": " );
				builder.AddContent( 22, team.Value );
				builder.CloseElement();
			}
		}

		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Recomputed by a scene query on every access: up to five players, ordered by most kills
	/// first.
	/// </summary>
	public List<PlayerController> Players => Scene.GetAll<PlayerController>()
		.OrderByDescending( x => x.Kills )
		.Take( 5 ).ToList();

	public Dictionary<Team, int> TeamKills()
	{
		// Players with no team component count under Team.None. Two teammates with 3 and 4 kills
		// give their team 7.
		var teamOrder = Scene.GetAll<PlayerController>()
			.GroupBy( x => x.TeamComponent?.Team ?? Team.None ).ToList();

		var dict = new Dictionary<Team, int>();
		foreach ( var team in teamOrder )
			dict.Add( team.Key, team.Sum( x => x.Kills ) );

		return dict;
	}

	protected override int BuildHash()
	{
		// Hashes what the render shows (top names and kills, team totals, kill target), so any
		// change to these triggers a rebuild.
		HashCode hash = default;

		foreach ( var player in Players )
		{
			hash.Add( player.Network?.Owner?.DisplayName );
			hash.Add( player.Kills );
		}

		foreach ( var team in TeamKills() )
		{
			hash.Add( team.Key );
			hash.Add( team.Value );
		}


		var dm = GameSystem.GetGamemode() as Deathmatch;
		if ( dm.IsValid() )
		{
			hash.Add( dm.KillsToWin );
			hash.Add( dm.IsValid() );
		}

		var tdm = GameSystem.GetGamemode() as TDM;
		if ( tdm.IsValid() )
		{
			hash.Add( tdm.KillsToWin );
			hash.Add( tdm.IsValid() );
		}

		return hash.ToHashCode();
	}
}
