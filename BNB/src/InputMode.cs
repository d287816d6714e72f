/*
 * Three input timing modes, each tagged with an icon attribute.
 */
namespace BNB;

public enum InputMode
{
	[Icon("mouse")]
	Pressed,
	[Icon("front_hand")]
	Released,
	[Icon("ads_click")]
	Down
}
