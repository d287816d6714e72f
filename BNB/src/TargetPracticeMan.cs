/*
 * Drives an NPC as a practice target, alternating 5 seconds of strafing with 3 seconds of jumping
 * to a random spot every half second, and adds a console command that spawns one where the player
 * looks. OnFixedUpdate does nothing until OnStart has found an NPC.
 */
using System;
using System.Linq;
using Sandbox;

namespace BNB;

public sealed class TargetPracticeMan : Component
{
	public NPC NPC;
	public Vector3 StartingPosition;
	public Rotation StartingRotation;

	private bool _teleporting;
	private TimeUntil _nextTeleport;
	private TimeUntil _nextTeleportPhase = 5;

	protected override void OnStart()
	{
		if ( Components.TryGet<NPC>( out var npc, FindMode.EverythingInSelfAndDescendants ) )
			NPC = npc;
	}

	protected override void OnFixedUpdate()
	{
		if ( !NPC.IsValid() )
			return;

		// _teleporting starts false, so the first flip after 5 seconds begins the teleport phase.
		if ( _nextTeleportPhase )
		{
			_teleporting = !_teleporting;
			_nextTeleportPhase = _teleporting ? 3f : 5f;

			// Reset the position back to initial
			if ( !_teleporting )
				WorldPosition = StartingPosition;
		}

		if ( _teleporting )
		{
			if ( _nextTeleport )
			{
				_nextTeleport = 0.5f;

				var x = Game.Random.Float( -200f, 200f );
				var y = Game.Random.Float( 0f, 200f );
				// Offsets lie up to 200 units either side and up to 200 units above the start,
				// along the start rotation's right and up axes.
				NPC.WorldPosition = StartingPosition + StartingRotation.Right * x + StartingRotation.Up * y;
			}

			NPC.WishVelocity = 0f;
		}
		else
		{
			// Splits each 3-second cycle into 1.5 seconds moving right and 1.5 seconds moving
			// left.
			var right = Time.Now % 3f <= 1.5f;
			NPC.WishVelocity = (right ? StartingRotation.Right : StartingRotation.Left) * 300f;
			NPC.Unit.SimulateMovement( NPC.WishVelocity, false );
		}

		NPC.EyeRotation = StartingRotation;
		NPC.Unit.ViewRay = new( NPC.EyePosition, NPC.EyeRotation.Forward );
	}

	[ConCmd( "bnb_target_practice" )]
	public static void DebugTarget()
	{
		if ( !Utils.IsFish() )
			return;

		var prefab = PrefabLibrary.FindByComponent<TargetPracticeMan>().FirstOrDefault().Item1;
		if ( prefab is not null && Client.Local.TryGetPawn<Player>( out var player ) )
		{
			var tr = Game.ActiveScene.Trace
				.Ray( new Ray( player.Camera.WorldPosition, player.Camera.WorldRotation.Forward ), 10000f )
				.IgnoreGameObjectHierarchy( player.GameObject )
				.IgnoreDynamic()
				.Run();

			if ( !tr.Hit )
			{
				// We must be inside the skybox
				Log.Info( "Nowhere to spawn the NPC" );
				return;
			}

			// The spawned object and StartingRotation both face along the trace flattened to
			// horizontal, so the target strafes across the player's view.
			var clone = prefab.Clone( tr.HitPosition, Rotation.LookAt( tr.Direction.WithZ( 0 ) ) );
			var targetMan = clone.GetComponent<TargetPracticeMan>();
			targetMan.StartingPosition = tr.HitPosition;
			targetMan.StartingRotation = Rotation.LookAt( tr.Direction.WithZ( 0 ) );
			clone.NetworkSpawn();
		}
	}
}
