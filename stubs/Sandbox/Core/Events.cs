// Stand-in for the engine's scene event dispatch (Sandbox.Events).
namespace Sandbox.Events;

public interface IGameEvent
{
}

public interface IGameEventHandler<T> where T : IGameEvent
{
	void OnGameEvent( T eventArgs );
}

public static class GameEvent
{
	/// <summary>Calls OnGameEvent on every enabled component of root's tree (root included) that handles T.</summary>
	public static void Dispatch<T>( this GameObject root, T ev ) where T : IGameEvent
	{
		if ( !root.IsValid() ) return;
		foreach ( var handler in root.Components.GetAll<IGameEventHandler<T>>( FindMode.EnabledInSelfAndDescendants ).ToList() )
		{
			if ( handler is Component c && !c.Active ) continue;
			handler.OnGameEvent( ev );
		}
	}
}
