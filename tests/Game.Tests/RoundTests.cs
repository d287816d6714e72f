using Fortwars;

namespace GameTests;

public class RoundTests
{
	[Fact]
	public void A_round_goes_from_waiting_to_playing_once_two_players_are_in()
	{
		World.Fresh();
		World.Map( "tdm" );
		EngineHost.Tick( 0.1f );
		Assert.Equal( GameSystem.GameState.Waiting, World.System.State );

		World.Join( "bob" );
		EngineHost.Tick( 6 );

		Assert.Equal( GameSystem.GameState.Playing, World.System.State );
		Assert.Equal( 2, Game.ActiveScene.GetAllComponents<PlayerController>().Count() );
	}
}
