/*
 * Identifies which scene is meant: the main menu or the game.
 */
namespace BNB;

public enum ShootScene
{
	MainMenu,
	Game
}
