/*
 * Slides the object back and forth along the world right axis in a sine wave, peaking at 400 units
 * per second.
 */
using Sandbox;
using System;

[Hide]
public sealed class PlatformTest : Component
{
	protected override void OnFixedUpdate()
	{
		WorldPosition += Vector3.Right * (float)Math.Sin( Time.Now * 2.0f ) * 400.0f * Time.Delta;
	}
}
