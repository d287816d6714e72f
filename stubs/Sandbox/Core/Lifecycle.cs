// Stand-in for the engine's component lifecycle bookkeeping (awake/enable/disable/destroy).
namespace Sandbox;

static class Lifecycle
{
	static readonly List<GameObject> pendingDestroy = new();

	/// <summary>Runs a game callback; an exception is logged, as the engine does, and does not stop the frame.</summary>
	internal static void Safe( Action action )
	{
		try { action(); }
		catch ( Exception e ) { Log.Error( e ); }
	}

	/// <summary>True when the component should be live: active and inside a scene.</summary>
	static bool ShouldRun( Component c ) => c.Active && c.GameObject.Scene is not null;

	internal static void Refresh( GameObject root ) => Refresh( AllComponents( root ) );

	/// <summary>Calls OnAwake (first time), then OnEnabled / OnDisabled for every component whose state changed.</summary>
	internal static void Refresh( IEnumerable<Component> list )
	{
		var items = list.ToList();
		foreach ( var c in items )
		{
			if ( c.awoken || !ShouldRun( c ) ) continue;
			c.awoken = true;
			Safe( c.CallAwake );
		}
		foreach ( var c in items )
		{
			var want = c.awoken && ShouldRun( c );
			if ( want == c.activeState ) continue;
			c.activeState = want;
			Safe( want ? c.CallEnabled : c.CallDisabled );
		}
	}

	internal static List<Component> AllComponents( GameObject root )
	{
		var list = new List<Component>( root.components );
		foreach ( var child in root.Children.ToArray() ) list.AddRange( AllComponents( child ) );
		return list;
	}

	/// <summary>OnDisabled (if live) then OnDestroy (if it ever woke), and marks it destroyed.</summary>
	internal static void Teardown( Component c )
	{
		if ( c.destroyed ) return;
		if ( c.activeState )
		{
			c.activeState = false;
			Safe( c.CallDisabled );
		}
		if ( c.awoken ) Safe( c.CallDestroy );
		c.destroyed = true;
	}

	internal static void QueueDestroy( GameObject go ) => pendingDestroy.Add( go );

	internal static void DestroyNow( GameObject go )
	{
		if ( go.destroyed ) return;
		foreach ( var c in AllComponents( go ) ) Teardown( c );
		MarkDestroyed( go );
		go.Parent?.Children.Remove( go );
	}

	static void MarkDestroyed( GameObject go )
	{
		go.destroyed = true;
		foreach ( var child in go.Children ) MarkDestroyed( child );
	}

	/// <summary>End of frame: destroys every object Destroy() was called on.</summary>
	internal static void ProcessDestroys()
	{
		while ( pendingDestroy.Count > 0 )
		{
			var list = pendingDestroy.ToList();
			pendingDestroy.Clear();
			foreach ( var go in list ) DestroyNow( go );
		}
	}

	internal static void Reset() => pendingDestroy.Clear();
}
