// Stand-in for the engine's per-object component list and its FindMode search flags.
namespace Sandbox;

/// <summary>
/// Finds a game object's components by type: the FindMode place flags choose which objects to scan,
/// and each component is kept or skipped by whether it is active. Create adds a component and
/// passes it to Lifecycle.Refresh.
/// </summary>
[Flags]
public enum FindMode
{
	Enabled = 1,
	Disabled = 2,
	InSelf = 4,
	InParent = 8,
	InAncestors = 16,
	InChildren = 32,
	InDescendants = 64,

	EnabledInSelf = Enabled | InSelf,
	EnabledInSelfAndChildren = Enabled | InSelf | InChildren,
	EnabledInSelfAndDescendants = Enabled | InSelf | InDescendants,
	EverythingInSelf = Enabled | Disabled | InSelf,
	EverythingInSelfAndAncestors = Enabled | Disabled | InSelf | InAncestors,
	EverythingInSelfAndDescendants = Enabled | Disabled | InSelf | InDescendants,
}

public sealed class ComponentList
{
	readonly GameObject go;
	internal ComponentList( GameObject go ) => this.go = go;

	public T Create<T>( bool startEnabled = true ) where T : Component, new()
	{
		var c = new T { GameObject = go, enabled = startEnabled };
		go.components.Add( c );
		Lifecycle.Refresh( [c] );
		return c;
	}

	public T Get<T>( FindMode find = FindMode.EnabledInSelf ) => GetAll<T>( find ).FirstOrDefault();
	public T Get<T>( bool includeDisabled ) => Get<T>( includeDisabled ? FindMode.EverythingInSelf : FindMode.EnabledInSelf );

	public bool TryGet<T>( out T component, FindMode find = FindMode.EnabledInSelf )
	{
		component = Get<T>( find );
		return component is not null;
	}

	public IEnumerable<Component> GetAll() => GetAll<Component>();

	/// <summary>Components of type T in the places find names (self, parent, ancestors, children, descendants), in that order.
	/// Without an Enabled/Disabled flag both are found; without a place flag only self is searched.</summary>
	public IEnumerable<T> GetAll<T>( FindMode find = FindMode.EverythingInSelf )
	{
		if ( (find & (FindMode.Enabled | FindMode.Disabled)) == 0 ) find |= FindMode.Enabled | FindMode.Disabled;
		if ( (find & ~(FindMode.Enabled | FindMode.Disabled)) == 0 ) find |= FindMode.InSelf;

		var objects = new List<GameObject>();
		if ( find.HasFlag( FindMode.InSelf ) ) objects.Add( go );
		if ( find.HasFlag( FindMode.InAncestors ) )
			for ( var p = go.Parent; p is not null; p = p.Parent ) objects.Add( p );
		else if ( find.HasFlag( FindMode.InParent ) && go.Parent is not null ) objects.Add( go.Parent );
		if ( find.HasFlag( FindMode.InDescendants ) ) AddDescendants( go, objects );
		else if ( find.HasFlag( FindMode.InChildren ) ) objects.AddRange( go.Children );

		foreach ( var o in objects )
		{
			foreach ( var c in o.components.ToArray() )
			{
				if ( c.destroyed || c is not T t ) continue;
				if ( c.Active ? !find.HasFlag( FindMode.Enabled ) : !find.HasFlag( FindMode.Disabled ) ) continue;
				yield return t;
			}
		}
	}

	static void AddDescendants( GameObject go, List<GameObject> list )
	{
		foreach ( var child in go.Children )
		{
			list.Add( child );
			AddDescendants( child, list );
		}
	}
}
