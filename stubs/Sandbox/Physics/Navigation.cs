// Stand-in for the engine's navigation mesh and agent: the ground is open, agents walk straight lines.
namespace Sandbox;

public class NavMesh
{
	readonly Scene scene;

	public NavMesh( Scene scene ) => this.scene = scene;

	public bool IsEnabled { get; set; } = true;

	/// <summary>A random point within radius of position, at its height; null when disabled.</summary>
	public Vector3? GetRandomPoint( Vector3 position, float radius )
	{
		if ( !IsEnabled ) return null;
		var angle = Game.Random.Float( 0, MathF.PI * 2 );
		var dist = radius * MathF.Sqrt( Game.Random.Float() );
		return position + new Vector3( MathF.Cos( angle ) * dist, MathF.Sin( angle ) * dist, 0 );
	}
}

public class NavMeshAgent : Component
{
	[Property] public float MaxSpeed { get; set; } = 120;
	public Vector3 Velocity { get; private set; }
	public Vector3 WishVelocity { get; private set; }
	public Vector3? TargetPosition { get; private set; }

	public void MoveTo( Vector3 target ) => TargetPosition = target;

	public void Stop()
	{
		TargetPosition = null;
		Velocity = WishVelocity = Vector3.Zero;
	}

	protected override void OnUpdate()
	{
		if ( TargetPosition is not { } target ) return;
		var delta = target - WorldPosition;
		var step = MaxSpeed * Time.Delta;
		WishVelocity = delta.Normal * MaxSpeed;
		if ( delta.Length <= step )
		{
			WorldPosition = target;
			Stop();
			return;
		}
		Velocity = WishVelocity;
		WorldPosition += delta.Normal * step;
	}
}

public class ModelPhysics : Component
{
	public class Body
	{
		public Rigidbody Component { get; init; }
	}

	/// <summary>One body per Rigidbody on this object and below (no skeleton here).</summary>
	public List<Body> Bodies => Components.GetAll<Rigidbody>( FindMode.EverythingInSelfAndDescendants ).Select( rb => new Body { Component = rb } ).ToList();

	/// <summary>A model without bodies gets a single one.</summary>
	protected override void OnStart()
	{
		if ( Bodies.Count == 0 ) AddComponent<Rigidbody>();
	}

	/// <summary>Takes the source's pose; with no skeleton the bodies keep their place.</summary>
	public void CopyBonesFrom( SkinnedModelRenderer source, bool teleport ) { }
}
