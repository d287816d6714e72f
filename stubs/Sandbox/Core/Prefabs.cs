// Stand-in for the engine's prefab cloning and the PrefabLibrary lookup.
using System.Collections;
using System.Reflection;

namespace Sandbox;

static class Prefabs
{
	/// <summary>Copies the tree of source, its components and their property values (get+set properties declared
	/// below Component, except time stamps), pointing references into the tree at the copies; lists are copied shallowly.
	/// The copy gets its lifecycle once it is inside a scene.</summary>
	internal static GameObject Clone( GameObject source, global::Transform transform, GameObject parent, bool startEnabled, string name )
	{
		var map = new Dictionary<object, object>( ReferenceEqualityComparer.Instance );
		var root = CopyTree( source, map );
		foreach ( var (from, to) in map.ToList() )
			if ( from is Component c ) CopyProperties( c, (Component)to, map );

		root.Name = name ?? source.Name;
		root.Enabled = startEnabled;
		root.Attach( parent ?? Game.ActiveScene );
		root.WorldTransform = transform;
		Lifecycle.Refresh( root );
		return root;
	}

	static GameObject CopyTree( GameObject source, Dictionary<object, object> map )
	{
		var copy = new GameObject( null, source.Name )
		{
			Enabled = source.Enabled,
			LocalTransform = source.LocalTransform,
			NetworkMode = source.NetworkMode,
		};
		copy.Tags.CopyFrom( source.Tags );
		map[source] = copy;

		foreach ( var c in source.components.Where( x => !x.destroyed ) )
		{
			var nc = (Component)Activator.CreateInstance( c.GetType(), true );
			nc.GameObject = copy;
			nc.enabled = c.enabled;
			copy.components.Add( nc );
			map[c] = nc;
		}

		foreach ( var child in source.Children.Where( x => !x.destroyed ) )
			CopyTree( child, map ).Attach( copy );

		return copy;
	}

	static void CopyProperties( Component from, Component to, Dictionary<object, object> map )
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for ( var type = from.GetType(); type is not null && type != typeof( Component ); type = type.BaseType )
		{
			foreach ( var p in type.GetProperties( flags ) )
			{
				if ( !p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0 ) continue;
				// A time stamp belongs to the instance: the copy keeps the one it was made with.
				if ( p.PropertyType == typeof( TimeSince ) || p.PropertyType == typeof( TimeUntil ) ) continue;
				try { p.SetValue( to, Remap( p.GetValue( from ), map ) ); }
				catch ( Exception ) { }
			}
		}
	}

	static object Remap( object value, Dictionary<object, object> map )
	{
		if ( value is null ) return null;
		if ( map.TryGetValue( value, out var mapped ) ) return mapped;
		var type = value.GetType();
		if ( value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof( List<> ) )
		{
			var copy = (IList)Activator.CreateInstance( type );
			foreach ( var item in list ) copy.Add( Remap( item, map ) );
			return copy;
		}
		return value;
	}
}

public static class PrefabLibrary
{
	/// <summary>Every registered prefab whose tree holds a T, with the first such component.</summary>
	public static IEnumerable<(GameObject Prefab, T Component)> FindByComponent<T>()
	{
		foreach ( var prefab in EngineHost.AllPrefabs() )
		{
			var component = prefab.Components.Get<T>( FindMode.EverythingInSelfAndDescendants );
			if ( component is not null ) yield return (prefab, component);
		}
	}
}
