// Stand-in for the engine's GameObject.Transform accessor.
namespace Sandbox;

public sealed class GameTransform
{
	internal GameTransform() { }

	/// <summary>Nothing is interpolated here.</summary>
	public void ClearInterpolation() { }
}
