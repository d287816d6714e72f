// Stand-in for the engine's model renderers and scene model: they keep their state and draw nothing.
namespace Sandbox;

public class ModelRenderer : Component
{
	[Property] public Color Tint { get; set; } = Color.White;
}

public class SkinnedModelRenderer : ModelRenderer
{
	/// <summary>Animation parameters by name, as last set.</summary>
	public Dictionary<string, object> Parameters { get; } = new();
	/// <summary>Attachment points relative to this renderer; the host fills them.</summary>
	public Dictionary<string, global::Transform> Attachments { get; } = new();

	SceneModel sceneModel;
	public SceneModel SceneModel => sceneModel ??= new SceneModel( this );

	public Action<SceneModel.FootstepEvent> OnFootstepEvent { get; set; }

	/// <summary>Distance walked between two foot events.</summary>
	const float StrideLength = 50;
	Vector3? lastPosition;
	float walked;

	/// <summary>Raises a foot event per stride walked: moved across without rising or falling, and not put there at once.</summary>
	internal override void EngineFrame()
	{
		var moved = lastPosition is { } last ? WorldPosition - last : Vector3.Zero;
		lastPosition = WorldPosition;
		var step = moved.WithZ( 0 ).Length;
		if ( MathF.Abs( moved.z ) > 0.01f || step >= StrideLength ) { walked = 0; return; }
		walked += step;
		if ( walked < StrideLength ) return;
		walked -= StrideLength;
		OnFootstepEvent?.Invoke( new SceneModel.FootstepEvent { Transform = WorldTransform } );
	}

	public void Set( string name, bool value ) => Parameters[name] = value;

	/// <summary>World transform of the named attachment, or null when there is none.</summary>
	public global::Transform? GetAttachment( string name ) =>
		Attachments.TryGetValue( name, out var local ) ? WorldTransform.ToWorld( local ) : null;
}

/// <summary>The renderer's model instance in the render world.</summary>
public class SceneModel : IValid
{
	readonly SkinnedModelRenderer renderer;
	readonly Dictionary<int, global::Transform> bones = new();

	internal SceneModel( SkinnedModelRenderer renderer ) => this.renderer = renderer;

	public bool IsValid => renderer.IsValid();
	public RenderAttributes Attributes { get; } = new();

	/// <summary>The bone's last set transform, else the renderer's.</summary>
	public global::Transform GetBoneWorldTransform( int bone ) => bones.TryGetValue( bone, out var t ) ? t : renderer.WorldTransform;
	public void SetBoneWorldTransform( int bone, global::Transform transform ) => bones[bone] = transform;

	public struct FootstepEvent
	{
		public global::Transform Transform;
		public int FootId;
		public float Volume;
	}

	public enum AnimTagStatus { Start }

	public struct AnimTagEvent
	{
		public string Name;
		public AnimTagStatus Status;
	}
}

/// <summary>Named shader values.</summary>
public class RenderAttributes
{
	public Dictionary<string, object> Values { get; } = new();

	public void Set( string name, bool value ) => Values[name] = value;
}
