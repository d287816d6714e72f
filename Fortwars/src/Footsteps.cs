/*
 * Plays the step sound at each footstep event from the assigned renderer, subscribing on enable
 * and unsubscribing on disable. Events within 0.2 seconds of the last sound are skipped.
 */
using Sandbox;

namespace Fortwars;
public sealed partial class Footsteps : Component {
	[Property] SkinnedModelRenderer Source { get; set; }
	[Property] SoundEvent StepSound { get; set; }

	TimeSince timeSinceStep;

	protected override void OnEnabled()
	{
		if ( Source is null ) return;

		Source.OnFootstepEvent += OnEvent;
	}

	protected override void OnDisabled()
	{
		if ( Source is null ) return;

		Source.OnFootstepEvent -= OnEvent;
	}

	void OnEvent( SceneModel.FootstepEvent e )
	{
		// At most one step sound every 0.2 seconds, whichever foot fires.
		if ( timeSinceStep < 0.2f ) return;
		timeSinceStep = 0;
		Sound.Play( StepSound, e.Transform.Position );
	}
}
