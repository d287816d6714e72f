namespace Fortwars;

public sealed class FadeAfter : Component
{
	[Property] public float Time { get; set; } = 10f;
	[Property] public float FadeTime { get; set; } = 2f;
	
	ModelRenderer modelRenderer;
	Decal decalRenderer;
	
	TimeSince timeSinceStart;
	
	protected override void OnStart()
	{
		// Prefers a model renderer and looks for a decal only when none is found.
		modelRenderer = Components.Get<ModelRenderer>( FindMode.EnabledInSelfAndChildren );

		if ( !modelRenderer.IsValid() )
		{
			decalRenderer = Components.Get<Decal>( FindMode.EnabledInSelfAndChildren );
		}
		
		// Lifetime is counted from start, not from awake.
		timeSinceStart = 0f;
	}
}
