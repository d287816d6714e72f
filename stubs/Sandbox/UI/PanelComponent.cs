// Stand-in for the engine's UI component: a component that owns a root panel built from its render tree.
using Microsoft.AspNetCore.Components.Rendering;

namespace Sandbox;

public abstract class PanelComponent : Component
{
	Sandbox.UI.Panel panel;
	bool built, dirty;
	int lastHash;
	string lastChecksum;

	public Sandbox.UI.Panel Panel => panel ??= new Sandbox.UI.Panel { ElementName = "root", OwnerComponent = this };

	protected virtual void BuildRenderTree( RenderTreeBuilder builder ) { }

	/// <summary>The tree is rebuilt when this value changes.</summary>
	protected virtual int BuildHash() => 0;

	/// <summary>The tree is rebuilt when this value changes.</summary>
	protected virtual string GetRenderTreeChecksum() => null;

	public void StateHasChanged() => dirty = true;

	internal override void EngineFrame()
	{
		base.EngineFrame();
		Update( true );
	}

	/// <summary>Rebuilds the tree when needed (first time, StateHasChanged, or a new hash), then updates its panels.</summary>
	internal void Update( bool tick )
	{
		int hash = lastHash;
		string checksum = lastChecksum;
		try
		{
			hash = BuildHash();
			checksum = GetRenderTreeChecksum();
		}
		catch ( Exception e ) { RenderTreeBuilder.Report( this, e ); }
		if ( !built || dirty || hash != lastHash || checksum != lastChecksum )
		{
			built = true;
			dirty = false;
			lastHash = hash;
			lastChecksum = checksum;
			RenderTreeBuilder.Render( this, Panel, BuildRenderTree );
		}
		Panel.Update( tick );
	}
}
