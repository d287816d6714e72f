using System;
using System.Linq;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.UI;

namespace Fortwars;

/// <summary>
/// One line per team: the ball time still to hold in Fortwars, or the team's kills against
/// KillsToWin in TDM.
/// </summary>
public class TeamProgress : Panel
{
	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		var game = GameSystem.Instance;
		if ( !game.IsValid() || GameSystem.GetGamemode() is not (FortwarsMode or TDM) )
			return;

		builder.OpenElement( 0, "root", null );
		foreach ( var team in game.PlayingTeams )
		{
			builder.OpenElement( 1, "div", null );
			builder.AddAttribute( 2, "class", "team " + team.ToString().ToLower() );
			builder.AddAttribute( 3, "style", $"color: {HUD.TeamColor( team ).Hex};" );
			builder.AddContent( 4, $"{team}: {GetProgress( game, team )}" );
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	private string GetProgress( GameSystem game, Team team )
	{
		if ( GameSystem.GetGamemode() is TDM tdm )
			return $"{game.GetTeamPlayers( team ).Sum( x => x.Kills )} / {tdm.KillsToWin}";

		// Shown as minutes and seconds left, never below zero.
		return $"{TimeSpan.FromSeconds( Math.Max( 0f, game.GetTimeHeld( team ) ) ):mm\\:ss}";
	}

	protected override int BuildHash()
	{
		var game = GameSystem.Instance;
		if ( !game.IsValid() ) return 0;

		return HashCode.Combine( GameSystem.GetGamemode(), string.Join( ",", game.PlayingTeams.Select( x => GetProgress( game, x ) ) ) );
	}
}
