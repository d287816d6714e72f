using Sandbox;

namespace Fortwars;
public sealed partial class Footsteps : Component {
	[Property] SkinnedModelRenderer Source { get; set; }

	TimeSince timeSinceStep;

	protected override void OnEnabled()
	{
		// Both subscribing and unsubscribing skip a null Source, so the handler is added and
		// removed in matching pairs.
		if ( Source is null ) return;

		Source.OnFootstepEvent += OnEvent;
	}

	protected override void OnDisabled()
	{
		if ( Source is null ) return;

		Source.OnFootstepEvent -= OnEvent;
	}
}
