// Stand-in for the engine's physics world step: gravity, blocking, triggers and collision events.
namespace Sandbox;

public static class ScenePhysics
{
	public const float GravityAcceleration = 800;
	/// <summary>Gap under which two colliders still count as touching.</summary>
	const float Skin = 0.5f;

	/// <summary>One fixed step: move rigidbodies, then report trigger and collision changes.</summary>
	public static void Step( Scene scene, float dt )
	{
		if ( scene is null || dt <= 0 ) return;
		var colliders = scene.GetAllComponents<Collider>().Where( c => c.IsValid() ).ToList();

		foreach ( var rb in scene.GetAllComponents<Rigidbody>().ToList() )
		{
			if ( !rb.IsValid() || !rb.MotionEnabled ) continue;
			if ( rb.Gravity ) rb.Velocity += Vector3.Down * GravityAcceleration * rb.GravityScale * dt;
			Move( rb, colliders, dt );
		}

		foreach ( var rb in scene.GetAllComponents<Rigidbody>().ToList() )
			if ( rb.IsValid() ) UpdateContacts( rb, colliders );

		foreach ( var trigger in colliders.Where( c => c.IsTrigger ).ToList() )
			if ( trigger.IsValid() ) UpdateTrigger( trigger, colliders );
	}

	static List<Collider> Own( Rigidbody rb, List<Collider> colliders ) =>
		colliders.Where( c => !c.IsTrigger && c.IsValid() && c.Rigidbody == rb ).ToList();

	/// <summary>Colliders that stop a moving body: solid, not its own, and not moved by physics.</summary>
	static bool Blocks( Collider c, Rigidbody rb ) => c.IsValid() && !c.IsTrigger && c.Rigidbody != rb && !c.IsDynamic;

	/// <summary>Moves in sub-steps no longer than half the body's smallest size, pushing out of blockers.</summary>
	static void Move( Rigidbody rb, List<Collider> colliders, float dt )
	{
		var own = Own( rb, colliders );
		var motion = rb.Velocity * dt;
		if ( own.Count == 0 ) { rb.WorldPosition += motion; return; }

		var size = own.Select( c => c.WorldBounds.Size ).Select( s => MathF.Min( s.x, MathF.Min( s.y, s.z ) ) ).Min();
		int steps = Math.Clamp( (int)MathF.Ceiling( motion.Length / MathF.Max( size * 0.5f, 1f ) ), 1, 32 );
		for ( int i = 0; i < steps; i++ )
		{
			rb.WorldPosition += rb.Velocity * (dt / steps);
			foreach ( var self in own )
				foreach ( var other in colliders )
				{
					if ( !Blocks( other, rb ) || !self.WorldBounds.Overlaps( other.WorldBounds ) ) continue;
					var normal = PushOut( self.WorldBounds, other.WorldBounds, out var depth );
					if ( depth <= 0 ) continue;
					rb.WorldPosition += normal * depth;
					var into = Vector3.Dot( rb.Velocity, normal );
					if ( into < 0 && !rb.Contacts.Contains( (self, other) ) ) Start( rb, self, other, -normal );
					if ( rb.IsValid() && (into = Vector3.Dot( rb.Velocity, normal )) < 0 ) rb.Velocity -= normal * into;
				}
		}
	}

	/// <summary>Smallest move (unit axis and depth) that takes a out of b.</summary>
	static Vector3 PushOut( BBox a, BBox b, out float depth )
	{
		var candidates = new (Vector3 Normal, float Depth)[]
		{
			(Vector3.Up, b.Maxs.z - a.Mins.z), (Vector3.Down, a.Maxs.z - b.Mins.z),
			(Vector3.Forward, b.Maxs.x - a.Mins.x), (Vector3.Backward, a.Maxs.x - b.Mins.x),
			(Vector3.Left, b.Maxs.y - a.Mins.y), (Vector3.Right, a.Maxs.y - b.Mins.y),
		};
		var best = candidates.MinBy( c => c.Depth );
		depth = best.Depth;
		return best.Normal;
	}

	/// <summary>Starts contacts with any solid collider now touching, stops the ones that no longer touch.</summary>
	static void UpdateContacts( Rigidbody rb, List<Collider> colliders )
	{
		var own = Own( rb, colliders );
		var touching = new HashSet<(Collider, Collider)>();
		if ( rb.MotionEnabled )
			foreach ( var self in own )
				foreach ( var other in colliders )
					if ( other.IsValid() && !other.IsTrigger && other.Rigidbody != rb && self.WorldBounds.Grow( Skin ).Overlaps( other.WorldBounds )
						&& other.Rigidbody?.Contacts.Contains( (other, self) ) != true ) // a pair of bodies is tracked by one side only
						touching.Add( (self, other) );

		foreach ( var pair in touching.Where( p => !rb.Contacts.Contains( p ) ).ToList() )
			Start( rb, pair.Item1, pair.Item2, (pair.Item2.WorldBounds.Center - pair.Item1.WorldBounds.Center).Normal );

		foreach ( var pair in rb.Contacts.Where( p => !touching.Contains( p ) ).ToList() )
		{
			rb.Contacts.Remove( pair );
			var (self, other) = pair;
			var stop = new CollisionStop { Self = Source( self ), Other = Source( other ) };
			foreach ( var l in Listeners( self ) ) l.OnCollisionStop( stop );
			foreach ( var l in Listeners( other ) ) l.OnCollisionStop( stop with { Self = stop.Other, Other = stop.Self } );
		}
	}

	/// <summary>Records the contact and tells both sides; normal points from self toward other.</summary>
	static void Start( Rigidbody rb, Collider self, Collider other, Vector3 normal )
	{
		rb.Contacts.Add( (self, other) );
		var otherVelocity = other.Rigidbody is { MotionEnabled: true } orb ? orb.Velocity : Vector3.Zero;
		var point = other.WorldBounds.ClosestPoint( self.WorldBounds.Center );
		var hit = new Collision
		{
			Self = Source( self ),
			Other = Source( other ),
			Contact = new CollisionContact { Point = point, Normal = normal, Speed = otherVelocity - rb.Velocity },
		};
		var reverse = new Collision
		{
			Self = hit.Other,
			Other = hit.Self,
			Contact = new CollisionContact { Point = point, Normal = -normal, Speed = rb.Velocity - otherVelocity },
		};
		foreach ( var l in Listeners( self ) ) l.OnCollisionStart( hit );
		foreach ( var l in Listeners( other ) ) l.OnCollisionStart( reverse );
	}

	static CollisionSource Source( Collider c ) => new() { Collider = c, Body = new PhysicsBody { Collider = c } };

	/// <summary>ICollisionListener components on the collider's object and on its Rigidbody's object.</summary>
	static List<Component.ICollisionListener> Listeners( Collider c )
	{
		if ( !c.IsValid() ) return [];
		var objects = new List<GameObject> { c.GameObject };
		if ( c.Rigidbody is { } rb && rb.GameObject != c.GameObject ) objects.Add( rb.GameObject );
		return objects.SelectMany( go => go.Components.GetAll<Component.ICollisionListener>( FindMode.EnabledInSelf ) ).Distinct().ToList();
	}

	/// <summary>Enter/exit for solid colliders overlapping the trigger, except the trigger's own hierarchy.</summary>
	static void UpdateTrigger( Collider trigger, List<Collider> colliders )
	{
		var bounds = trigger.WorldBounds;
		var inside = colliders.Where( c => c.IsValid() && !c.IsTrigger && !Within( c.GameObject, trigger.GameObject ) && bounds.Overlaps( c.WorldBounds ) ).ToHashSet();
		var listeners = trigger.GameObject.Components.GetAll<Component.ITriggerListener>( FindMode.EnabledInSelf ).ToList();

		foreach ( var c in inside.Where( c => !trigger.Touching.Contains( c ) ).ToList() )
		{
			trigger.Touching.Add( c );
			foreach ( var l in listeners ) if ( trigger.IsValid() && c.IsValid() ) l.OnTriggerEnter( c );
		}
		foreach ( var c in trigger.Touching.Where( c => !inside.Contains( c ) ).ToList() )
		{
			trigger.Touching.Remove( c );
			foreach ( var l in listeners ) if ( trigger.IsValid() ) l.OnTriggerExit( c );
		}
	}

	static bool Within( GameObject go, GameObject ancestor )
	{
		for ( var p = go; p is not null; p = p.Parent )
			if ( p == ancestor ) return true;
		return false;
	}
}
