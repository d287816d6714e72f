using Sandbox;

namespace Fortwars;

public static class SceneExtensions
{
	/// <summary>
	/// The enabled T components in the scene that this client owns (not proxies).
	/// </summary>
	public static IEnumerable<T> GetLocal<T>( this Scene scene ) where T : Component
	{
		return scene.GetAllComponents<T>().Where( x => !x.IsProxy );
	}
}
