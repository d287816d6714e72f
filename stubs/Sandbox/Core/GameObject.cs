// Stand-in for the engine's GameObject: a node of the scene tree with components and a transform.
namespace Sandbox;

public class GameObject : IValid
{
	internal readonly List<Component> components = new();
	internal Connection owner;
	internal OwnerTransfer ownerTransfer;
	internal bool destroyed, destroyPending;
	bool enabled = true;
	GameObject parent;
	global::Transform local = new();

	/// <summary>A new object under the active scene.</summary>
	public GameObject( string name = "GameObject" ) : this( Game.ActiveScene, name ) { }

	/// <summary>A new object under parent; with a null parent it is held outside any scene (as prefabs are).</summary>
	public GameObject( GameObject parent, string name = "GameObject" )
	{
		Name = name;
		Tags = new GameTags( this );
		Components = new ComponentList( this );
		Network = new NetworkAccessor( this );
		Transform = new GameTransform();
		if ( parent is not null ) Attach( parent );
	}

	public string Name { get; set; }
	public GameTags Tags { get; }
	public ComponentList Components { get; }
	public NetworkAccessor Network { get; }
	public GameTransform Transform { get; }
	public NetworkMode NetworkMode { get; set; } = NetworkMode.Snapshot;
	public List<GameObject> Children { get; } = new();

	public bool Enabled
	{
		get => enabled;
		set
		{
			if ( enabled == value ) return;
			enabled = value;
			Lifecycle.Refresh( this );
		}
	}

	/// <summary>False once Destroy() was called on it or an ancestor.</summary>
	public bool IsValid
	{
		get
		{
			for ( var o = this; o is not null; o = o.parent )
				if ( o.destroyed || o.destroyPending ) return false;
			return true;
		}
	}

	/// <summary>Enabled in the hierarchy and valid.</summary>
	public bool Active => enabled && !destroyed && !destroyPending && (parent is null || parent.Active);

	public GameObject Parent { get => parent; set => SetParent( value ); }

	/// <summary>The scene this object is in, or null for an object held outside any scene.</summary>
	public Scene Scene
	{
		get
		{
			var o = this;
			while ( o.parent is not null ) o = o.parent;
			return o as Scene;
		}
	}

	/// <summary>The topmost ancestor below the scene (itself when it is a scene or has no parent).</summary>
	public GameObject Root
	{
		get
		{
			var o = this;
			while ( o.parent is not null && o.parent is not Sandbox.Scene ) o = o.parent;
			return o;
		}
	}

	public bool IsProxy => Network.Owner is { } o && o != Connection.Local;

	public Vector3 LocalPosition { get => local.Position; set => local.Position = value; }
	public Rotation LocalRotation { get => local.Rotation; set => local.Rotation = value; }
	public global::Transform LocalTransform { get => local; set => local = value; }

	/// <summary>The local transform composed with every parent's (position, rotation and scale).</summary>
	public global::Transform WorldTransform
	{
		get => parent is null ? local : parent.WorldTransform.ToWorld( local );
		set => local = parent is null ? value : parent.WorldTransform.ToLocal( value );
	}

	public Vector3 WorldPosition { get => WorldTransform.Position; set => WorldTransform = WorldTransform.WithPosition( value ); }
	public Rotation WorldRotation { get => WorldTransform.Rotation; set => WorldTransform = WorldTransform.WithRotation( value ); }

	public void SetParent( GameObject newParent, bool keepWorldPosition = true )
	{
		newParent ??= Game.ActiveScene;
		if ( newParent == parent || newParent == this ) return;
		var world = WorldTransform;
		parent?.Children.Remove( this );
		parent = null;
		Attach( newParent );
		if ( keepWorldPosition ) WorldTransform = world;
		Lifecycle.Refresh( this );
	}

	internal void Attach( GameObject newParent )
	{
		parent = newParent;
		newParent.Children.Add( this );
	}

	public T AddComponent<T>( bool startEnabled = true ) where T : Component, new() => Components.Create<T>( startEnabled );
	public T GetComponent<T>( bool includeDisabled = false ) => Components.Get<T>( includeDisabled );
	public IEnumerable<T> GetComponents<T>( bool includeDisabled = false ) => Components.GetAll<T>( includeDisabled ? FindMode.EverythingInSelf : FindMode.EnabledInSelf );

	public T GetComponentInChildren<T>( bool includeDisabled = false, bool includeSelf = true )
	{
		var find = FindMode.Enabled | FindMode.InDescendants;
		if ( includeDisabled ) find |= FindMode.Disabled;
		if ( includeSelf ) find |= FindMode.InSelf;
		return Components.Get<T>( find );
	}

	/// <summary>Destroyed at the end of the frame; invalid from now on.</summary>
	public void Destroy()
	{
		if ( destroyed || destroyPending ) return;
		destroyPending = true;
		Lifecycle.QueueDestroy( this );
	}

	public void DestroyImmediate() => Lifecycle.DestroyNow( this );

	/// <summary>Clones keep no link to their prefab here, so there is nothing to break.</summary>
	public void BreakFromPrefab() { }

	public bool NetworkSpawn() => NetworkSpawn( null );

	public bool NetworkSpawn( Connection owner )
	{
		if ( owner is not null ) this.owner = owner;
		return true;
	}

	public SoundHandle PlaySound( SoundEvent sound ) => Sound.Play( sound, WorldPosition );

	public GameObject Clone() => Clone( WorldTransform );
	public GameObject Clone( Vector3 position, Rotation rotation ) => Clone( new global::Transform( position, rotation ) );

	/// <summary>A copy of this tree (components and their property values) under parent, or the active scene.</summary>
	public GameObject Clone( global::Transform transform, GameObject parent = null, bool startEnabled = true, string name = null )
		=> Prefabs.Clone( this, transform, parent, startEnabled, name );

	/// <summary>A copy of the prefab registered under this path, in the active scene; null if there is none.</summary>
	public static GameObject Clone( string prefabPath )
	{
		var prefab = EngineHost.FindPrefab( prefabPath );
		if ( prefab is null )
		{
			Log.Warning( $"Prefab not found: {prefabPath}" );
			return null;
		}
		return prefab.Clone();
	}

	public override string ToString() => Name;
}
