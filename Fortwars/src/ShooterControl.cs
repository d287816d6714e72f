/*
 * On each attack1 press, casts a ray from the camera through the mouse position and hits the first
 * shootable object along it. A hit places a decal, plays two sounds and pushes the struck physics
 * body.
 */
using Sandbox;
namespace Fortwars;

public sealed class ShooterControl : Component
{
    [Property] public float HitRadius { get; set; } = 5.0f;
    
	[Property] public SoundEvent ShotSound {get; set;}
	[Property] public GameObject Decal {get; set;}
	[Property] public SoundEvent HitSound {get; set;}
	
	protected override void OnUpdate()
    {
        // Fire logic goes in here	
		if(Input.Pressed("attack1"))
		{
			var fireRay = Scene.Camera.ScreenPixelToRay(Mouse.Position);
			Fire(fireRay);
		}
    }
	
	public void Fire( Ray fireRay )
	{
		// If any of the three properties is unset, the shot only logs a message and nothing is
		// traced.
		if ( ShotSound == null || Decal == null || HitSound == null ) 
		{
			Log.Info( "forget to set your object properties Mr. Stupidface?" );
		} else
		{
			// Sweeps a sphere of radius HitRadius up to 100000 units along the ray, so a shot can
			// connect slightly off the exact line.
			var trace = Scene.Trace.Ray(fireRay, 100000.0f).Radius(HitRadius).Run();
			if ( trace.Hit && trace.GameObject.Tags.Has("shootable") )
			{
				Vector3 hitPosition = trace.HitPosition;
				// Rotation.LookAt(-trace.Normal) turns the decal to face into the surface it hit.
				GameObject hitEffect = Decal.Clone(hitPosition, Rotation.LookAt( -trace.Normal ));
				GameObject target = trace.GameObject;
				
				if ( target.IsValid() )
				{
					// The decal is parented with its world transform kept, so it stays put on
					// screen and then moves along with the target.
					hitEffect.SetParent(target, true);
				}
				
				Sound.Play(HitSound, hitPosition);
				Sound.Play(ShotSound, Scene.Camera.WorldPosition);
				
				// Mass is clamped to 0–200: a 50-mass body is pushed with direction × 500000, and
				// any body of 200 or more gets the same direction × 2000000.
				trace.Body.ApplyImpulseAt(trace.HitPosition, trace.Direction*10000f*MathX.Clamp(trace.Body.Mass, 0.0f, 200.0f));
			}
		}
	}
}
