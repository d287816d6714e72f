// Stand-in for the engine's scene trace builder and its result, tested against collider bounds.
namespace Sandbox;

public struct SceneTrace
{
	readonly Scene scene;
	Vector3 start, end;
	float radius;
	bool hitTriggers, ignoreDynamic, useHitboxes;
	List<GameObject> ignoreHierarchies;
	string[] anyTags, withoutTags;

	public SceneTrace( Scene scene ) : this() { this.scene = scene; }

	public readonly SceneTrace Ray( Vector3 from, Vector3 to ) => this with { start = from, end = to };
	public readonly SceneTrace Ray( global::Ray ray, float distance ) => Ray( ray.Position, ray.Project( distance ) );
	public readonly SceneTrace Sphere( float radius, Vector3 from, Vector3 to ) => Ray( from, to ).Radius( radius );
	public readonly SceneTrace Sphere( float radius, global::Ray ray, float distance ) => Ray( ray, distance ).Radius( radius );
	public readonly SceneTrace Radius( float radius ) => this with { radius = radius };

	public readonly SceneTrace IgnoreGameObjectHierarchy( GameObject go ) => this with { ignoreHierarchies = [.. ignoreHierarchies ?? [], go] };
	public readonly SceneTrace WithAnyTags( params string[] tags ) => this with { anyTags = tags };
	public readonly SceneTrace WithoutTags( params string[] tags ) => this with { withoutTags = tags };
	public readonly SceneTrace UseHitboxes( bool use = true ) => this with { useHitboxes = use };
	public readonly SceneTrace HitTriggers() => this with { hitTriggers = true };
	public readonly SceneTrace IgnoreDynamic() => this with { ignoreDynamic = true };

	/// <summary>The nearest hit, or a result with Hit false that ends at the end point.</summary>
	public readonly SceneTraceResult Run() => RunAll().DefaultIfEmpty( Miss() ).First();

	/// <summary>Every collider hit, nearest first.</summary>
	public readonly IEnumerable<SceneTraceResult> RunAll()
	{
		if ( scene is null ) return [];
		var delta = end - start;
		var length = delta.Length;
		var dir = delta.Normal;
		var hits = new List<SceneTraceResult>();
		foreach ( var c in scene.GetAllComponents<Collider>().ToList() )
		{
			if ( !Accepts( c ) || !c.Sweep( start, dir, length, radius, out var dist, out var normal ) ) continue;
			var endPos = start + dir * dist;
			// In this stub each hit gets a new PhysicsBody wrapping the collider. With
			// UseHitboxes, every accepted hit also gets a Hitbox on the collider's object. The
			// engine differs: it returns the body that already exists in the physics world, and it
			// fills Hitbox only when a model hitbox is struck.
			hits.Add( new SceneTraceResult
			{
				Hit = true,
				StartedSolid = dist <= 0,
				StartPosition = start,
				EndPosition = endPos,
				HitPosition = endPos - normal * radius,
				Normal = normal,
				Direction = dir,
				Distance = dist,
				Fraction = length > 0 ? dist / length : 0,
				Collider = c,
				Body = new PhysicsBody { Collider = c },
				Hitbox = useHitboxes ? new Hitbox { GameObject = c.GameObject } : null,
			} );
		}
		return hits.OrderBy( h => h.Distance ).ToList();
	}

	readonly SceneTraceResult Miss() => new()
	{
		StartPosition = start,
		EndPosition = end,
		HitPosition = end,
		Direction = (end - start).Normal,
		Distance = (end - start).Length,
		Fraction = 1,
	};

	readonly bool Accepts( Collider c )
	{
		if ( !c.IsValid() || (c.IsTrigger && !hitTriggers) ) return false;
		if ( c.IsDynamic && ignoreDynamic ) return false;
		var go = c.GameObject;
		if ( ignoreHierarchies is not null )
			for ( var p = go; p is not null; p = p.Parent )
				if ( ignoreHierarchies.Contains( p ) ) return false;
		if ( anyTags is { Length: > 0 } && !anyTags.Any( t => HasTag( go, t ) ) ) return false;
		if ( withoutTags is { Length: > 0 } && withoutTags.Any( t => HasTag( go, t ) ) ) return false;
		return true;
	}

	/// <summary>Tags are inherited: a tag on any ancestor counts.</summary>
	internal static bool HasTag( GameObject go, string tag )
	{
		for ( var p = go; p is not null; p = p.Parent )
			if ( p.Tags.Has( tag ) ) return true;
		return false;
	}
}

public struct SceneTraceResult
{
	public bool Hit { get; init; }
	public bool StartedSolid { get; init; }
	public Vector3 StartPosition { get; init; }
	/// <summary>Where the trace (the centre of a sphere trace) stopped.</summary>
	public Vector3 EndPosition { get; init; }
	/// <summary>The touching point on the surface.</summary>
	public Vector3 HitPosition { get; init; }
	public Vector3 Normal { get; init; }
	public Vector3 Direction { get; init; }
	public float Distance { get; init; }
	public float Fraction { get; init; }
	public Collider Collider { get; init; }
	public PhysicsBody Body { get; init; }
	public Hitbox Hitbox { get; init; }
	public readonly GameObject GameObject => Collider?.GameObject;
	public readonly Component Component => Collider;
}
