// Stand-in for the engine's citizen animation helper: holds its target renderer.
namespace Sandbox.Citizen;

public class CitizenAnimationHelper : Component
{
	public enum HoldTypes { None }

	[Property] public SkinnedModelRenderer Target { get; set; }
}
