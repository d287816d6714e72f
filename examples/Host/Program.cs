// The start: registers the game's prefabs and scenes, loads the first scene and runs the command loop.
using Host;

GameSetup.RegisterAll();
var first = GameSetup.MenuScene;
if ( args.Contains( "bnb" ) ) first = GameSetup.BnbScene;
if ( args.Contains( "dedicated" ) )
{
	// A dedicated server has no menu: the game loads the map named by fw.dedi.mapoverride.
	Sandbox.Application.IsDedicatedServer = true;
	var map = args.SkipWhile( a => a != "dedicated" ).Skip( 1 ).FirstOrDefault();
	if ( map is not null ) ConsoleSystem.Run( $"fw.dedi.mapoverride {map}" );
	first = GameSetup.StartupScene;
}
EngineHost.LoadScene( first );
HostConsole.Run( Console.In );
