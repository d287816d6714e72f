/*
 * Swings the object sideways: a velocity of 400·sin(2t) gives about 400 units peak to peak.
 */
using System;
using Sandbox;

namespace Fortwars;

public sealed class PlatformTest : Component{
	protected override void OnFixedUpdate(){
	WorldPosition += Vector3.Right * (float)Math.Sin( Time.Now * 2f) * 400f * Time.Delta;
	}
}
