/*
 * Makes its GameObject spin about the up axis and bob up and down around the local position it had
 * at start. The spin builds up frame by frame, while the height is worked out fresh each frame
 * from the saved start position.
 */
using Sandbox;
using System;


namespace Fortwars;


public sealed class Floater : Component
{
	[Property] public float DegreesPerSecond {get; set;} = 15.0f;
	[Property] public float Amplitude {get; set;} = 0.5f;
	[Property] public float Frequency {get; set;} = 1.0f;
	
	private Vector3 initialPosition;

	protected override void OnStart()
	{
		// Taken once at start, so later changes to LocalPosition by other code are overwritten
		// every frame.
		initialPosition = GameObject.LocalPosition;
	}
	
	protected override void OnUpdate()
	{
		if (GameObject == null) return;
		
		// Adds Time.Delta × DegreesPerSecond each frame, so at 15 degrees per second a full turn
		// takes 24 seconds.
		GameObject.LocalRotation *= Rotation.FromAxis( Vector3.Up, Time.Delta * DegreesPerSecond);
		Vector3 newPos = initialPosition;
		// Sine of time in radians: with Frequency 1 and Amplitude 0.5, z moves between start−0.5
		// and start+0.5, and one cycle takes about 6.28 seconds.
		newPos.z += MathF.Sin( Time.Now * Frequency ) * Amplitude;
		GameObject.LocalPosition = newPos;
	}
}
