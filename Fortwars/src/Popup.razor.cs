/*
 * Shows a titled panel that starts an outro once its timer elapses and deletes itself one second
 * later.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox.UI;

namespace Fortwars;

[StyleSheet]
public class Popup : Panel
{
	public TimeUntil Time { get; set; } = 0f;
	public string Title { get; set; } = "Popup";

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		builder.OpenElement( 1, "div", null );
		builder.AddAttribute( 2, "class", "main" );
		builder.AddContent( 3, Title );
		builder.CloseElement();
		builder.CloseElement();
	}

	public override void Tick()
	{
		// A TimeUntil of 0, the default, has already elapsed, so a popup with no Time set starts
		// its outro on the first tick.
		if ( Time )
		{
			AddClass( "outro" );
			Invoke( 1, () => Delete() );
		}
	}
}
