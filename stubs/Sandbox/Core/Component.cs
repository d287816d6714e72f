// Stand-in for the engine's Component base class and its nested listener interfaces.
namespace Sandbox;

public abstract class Component : IValid
{
	public GameObject GameObject { get; internal set; }
	public Scene Scene => GameObject?.Scene;
	public ComponentList Components => GameObject?.Components;
	public GameTags Tags => GameObject?.Tags;
	public NetworkAccessor Network => GameObject?.Network;
	public bool IsProxy => GameObject?.IsProxy ?? false;
	public GameTransform Transform => GameObject?.Transform;

	public Vector3 WorldPosition { get => GameObject.WorldPosition; set => GameObject.WorldPosition = value; }
	public Rotation WorldRotation { get => GameObject.WorldRotation; set => GameObject.WorldRotation = value; }
	public global::Transform WorldTransform { get => GameObject.WorldTransform; set => GameObject.WorldTransform = value; }

	internal bool enabled = true, destroyed, awoken, started, activeState;

	public bool Enabled
	{
		get => enabled;
		set
		{
			if ( enabled == value ) return;
			enabled = value;
			Lifecycle.Refresh( [this] );
		}
	}

	/// <summary>Enabled, not destroyed, and its object is enabled in the hierarchy.</summary>
	public bool Active => enabled && !destroyed && GameObject is { } go && go.Active;
	public bool IsValid => !destroyed && GameObject.IsValid();

	TaskSource task;
	public TaskSource Task => task ??= new TaskSource( this );

	/// <summary>Runs action after this many seconds of game time, unless this component is gone by then.</summary>
	public void Invoke( float seconds, Action action ) => Timers.Add( this, seconds, false, action );

	/// <summary>Removes this component from its object at once.</summary>
	public void Destroy()
	{
		if ( destroyed ) return;
		Lifecycle.Teardown( this );
		GameObject?.components.Remove( this );
	}

	public T AddComponent<T>( bool startEnabled = true ) where T : Component, new() => GameObject.AddComponent<T>( startEnabled );
	public T GetOrAddComponent<T>( bool startEnabled = true ) where T : Component, new() => GameObject.Components.Get<T>( true ) ?? AddComponent<T>( startEnabled );
	public IEnumerable<T> GetComponents<T>( bool includeDisabled = false ) => GameObject.GetComponents<T>( includeDisabled );

	protected virtual void OnAwake() { }
	protected virtual void OnStart() { }
	protected virtual void OnEnabled() { }
	protected virtual void OnDisabled() { }
	protected virtual void OnUpdate() { }
	protected virtual void OnFixedUpdate() { }
	protected virtual void OnPreRender() { }
	protected virtual void OnDestroy() { }

	/// <summary>Engine work after the fixed update (the UI rebuilds and ticks its panels here).</summary>
	internal virtual void EngineFrame() { }

	internal void CallAwake() => OnAwake();
	internal void CallStart() => OnStart();
	internal void CallEnabled() => OnEnabled();
	internal void CallDisabled() => OnDisabled();
	internal void CallUpdate() => OnUpdate();
	internal void CallFixedUpdate() => OnFixedUpdate();
	internal void CallPreRender() => OnPreRender();
	internal void CallDestroy() => OnDestroy();

	public override string ToString() => $"{GameObject?.Name}/{GetType().Name}";

	public interface ITriggerListener
	{
		void OnTriggerEnter( Collider other ) { }
		void OnTriggerExit( Collider other ) { }
	}

	public interface ICollisionListener
	{
		void OnCollisionStart( Collision collision ) { }
		void OnCollisionStop( CollisionStop collision ) { }
	}

	public interface IDamageable
	{
		void OnDamage( in DamageInfo damage );
	}

	/// <summary>Systems implementing this get Start() at the start of every frame.</summary>
	public interface ISceneStage
	{
		void Start() { }
	}

	/// <summary>Marker only.</summary>
	public interface IFixedUpdateSubscriber
	{
	}

	public interface INetworkListener
	{
		void OnActive( Connection channel ) { }
	}
}
