using Microsoft.AspNetCore.Components.Rendering;

namespace Fortwars;

public class PopupHolder : PanelComponent
{
	// Since this should be in the scene, other code can easily use the Instance and add popups with just PopupHolder.AddPopup( this );
	public static PopupHolder Instance { get; set; }

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		builder.CloseElement();
	}

	protected override void OnStart()
	{
		Instance = this;
	}

	public static void AddPopup(Sandbox.UI.Panel popup)
	{
		// Popups are dropped when no holder has started in the scene.
		if ( !Instance.IsValid() ) return;
		Instance.Panel?.AddChild( popup );
	}

	/// <summary>
	/// Runs on every client, each building its own popup locally; time is in seconds.
	/// </summary>
	[Rpc.Broadcast( NetFlags.Reliable )]
	public static void BroadcastPopup( string title, int time = 5)
	{
		AddPopup( new Popup()
		{
			Title = title,
			Time = time
		} );
	}
}
