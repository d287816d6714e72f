/*
 * Waits Time seconds, then fades the model renderer, or a decal when no model renderer exists, to
 * clear over FadeTime before destroying the object.
 */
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
		modelRenderer = Components.Get<ModelRenderer>( FindMode.EnabledInSelfAndChildren );

		if ( !modelRenderer.IsValid() )
		{
			decalRenderer = Components.Get<Decal>( FindMode.EnabledInSelfAndChildren );
		}
		
		timeSinceStart = 0f;
	}

	protected override void OnUpdate()
	{
		if ( timeSinceStart < Time ) return;

		// Fades from opaque to clear over FadeTime, then the object goes.
		var alpha = 1f - (timeSinceStart - Time) / FadeTime;
		// With Time 10 and FadeTime 2, alpha is 0.5 at 11 seconds and 0 at 12, when the object is
		// destroyed.
		if ( modelRenderer.IsValid() ) modelRenderer.Tint = modelRenderer.Tint.WithAlpha( alpha );
		if ( decalRenderer.IsValid() ) decalRenderer.ColorTint = decalRenderer.ColorTint.WithAlpha( alpha );
		if ( alpha <= 0f ) GameObject.Destroy();
	}
}
