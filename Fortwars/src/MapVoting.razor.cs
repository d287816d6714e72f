/*
 * Backs a voting panel where a player casts one map vote and one gamemode vote to the shared
 * GameSystem. Each vote passes the previous choice along with the new one, and re-picking the
 * current choice does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sandbox;

namespace Fortwars;

public partial class MapVoting : PanelComponent
{
	private MapInfo VotedMap { get; set; }

	private GamemodeResource VotedGamemode { get; set; }

	public List<GamemodeResource> Gamemodes
	{
		get
		{
			return ResourceLibrary.GetAll<GamemodeResource>().Where( x => !x.IsHidden && !x.HideFromVote ).OrderBy( x => x.Priority ).ToList();
		}
	}

	public void CloseVote()
	{
		var display = Scene.GetAllComponents<HUD>().FirstOrDefault().Components.Get<MapVoting>();
		if ( display.IsValid() )
			display.Destroy();
	}

	public int GetVotes( MapInfo map )
	{
		//return the amount of votes for the map
		return GameSystem.Instance.Votes.ElementAt( GameSystem.Instance.MainMaps.IndexOf( map ) );
	}

	public int GetGamemodeVotes( GamemodeResource gamemode )
	{
		if ( gamemode is null || !GameSystem.Instance.IsValid() ) return 0;
		if ( !GameSystem.Instance.GamemodeVotes.ContainsKey( gamemode ) ) return 0;

		return GameSystem.Instance.GamemodeVotes[gamemode];
	}

	public void AddVote( MapInfo map )
	{
		//Add a vote for the map
		if ( !map.IsValid() || !GameSystem.Instance.IsValid() ) return;
		if ( map == VotedMap ) return;

		GameSystem.Instance.VoteForMap( map, VotedMap );

		// Set after VoteForMap so that call receives the previous map, null on the first vote.
		VotedMap = map;
	}

	public void AddGamemodeVote( GamemodeResource gamemode )
	{
		var gameSystem = GameSystem.GetGameSystem();
		//Add a vote for the gamemode
		if ( gamemode is null || !gameSystem.IsValid() ) return;
		if ( gamemode == VotedGamemode ) return;

		gameSystem.VoteForGamemode( gamemode, VotedGamemode );

		VotedGamemode = gamemode;
	}
}
