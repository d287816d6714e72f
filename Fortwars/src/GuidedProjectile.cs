/*
 * Steers a rigidbody projectile toward whatever lies under the screen centre while the local,
 * non-proxy player holds attack2, turning at most TurnSpeed degrees per second at constant Speed.
 * Once the object carries the "grabbedgrav" tag, gravity returns and steering stops. At start, the
 * Gunner becomes owner of any grenade component.
 */
using Sandbox;
using Sandbox.Citizen;

namespace Fortwars;

public sealed class GuidedProjectile : Component
{
	[Property] public float Speed { get; set; } = 1000f;

	[Property] public float TurnSpeed { get; set; } = 180f;

	public GameObject Gunner { get; set; }

	private Rigidbody _rb;
	/// <summary>
	/// Set once and never cleared, so steering ends permanently.
	/// </summary>
	private bool _gravityRestored;

	protected override void OnStart()
	{
		_rb = Components.Get<Rigidbody>();
		if ( Gunner.IsValid() )
		{
			var grenade = Components.Get<GrenadeObject>();
			if ( grenade.IsValid() )
				grenade.Owner = Gunner;
		}
	}

	protected override void OnUpdate()
	{
		if ( !_rb.IsValid() ) return;

		if ( !_gravityRestored && GameObject.Tags.Has( "grabbedgrav" ) )
		{
			_rb.GravityScale = 1f;
			_gravityRestored = true;
		}
		if ( _gravityRestored ) return;

		if ( IsProxy || !Input.Down( "attack2" ) ) return;

		var owner = PlayerController.Local;
		if ( !owner.IsValid() ) return;

		var cam = Scene.Camera;
		if ( !cam.IsValid() ) return;

		var camRay = cam.ScreenNormalToRay( 0.5f );
		var tr = Scene.Trace.Ray( camRay, 10000f )
			.IgnoreGameObjectHierarchy( owner.GameObject )
			.WithoutTags( "player", "respawning" )
			.Run();

		// On a miss, aim at the ray point 10000 units out.
		var targetPos = tr.Hit ? tr.HitPosition : camRay.Position + camRay.Forward * 10000f;
		var dir = (targetPos - WorldPosition).Normal;
		var curVel = _rb.Velocity.Normal;
		var angleToTarget = Vector3.GetAngle( curVel, dir );
		var maxTurnAngle = TurnSpeed * Time.Delta;
		// Fraction of the remaining angle allowed this frame: TurnSpeed 180 over a 0.01 s frame
		// gives 1.8, so a 45 degree gap yields t = 0.04. Near-zero gaps snap to the target.
		var t = angleToTarget > 0.001f ? MathX.Clamp( maxTurnAngle / angleToTarget, 0f, 1f ) : 1f;

		var newDir = Vector3.Lerp( curVel, dir, t ).Normal;
		_rb.Velocity = newDir * Speed;
		// Zeroed on every steered frame so gravity does not bend the guided path.
		_rb.GravityScale = 0f;
		WorldRotation = Rotation.LookAt( newDir, Vector3.Up );
	}
}
