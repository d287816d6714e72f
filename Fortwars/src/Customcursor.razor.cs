/*
 * Hides the system cursor and draws a crosshair element that follows the mouse each update.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.UI;

namespace Fortwars;

public class Customcursor : PanelComponent
{
    Panel CH;

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "root", null );
        builder.OpenElement( 1, "div", null );
        builder.AddReferenceCapture( 2, CH, v => CH = v );
        builder.AddAttribute( 3, "class", "crossh" );
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnStart()
    {
        Mouse.CursorType = "none";
    }

    protected override void OnUpdate()
    {
        if ( Input.Pressed( "attack1" ) )
        {
            Mouse.CursorType = "none";
        }


        // The element reference exists only after the first render, so updates before then do
        // nothing.
        if ( CH is null ) return;


        var Scale = Screen.Size;
        var Normal = Mouse.Position / Scale;

        var size = 6.9f;

        // The mouse position becomes a percent of the screen, minus fixed offsets: a centered
        // mouse gives Left 46.16% and Top 43.1%.
        CH.Style.Left = Length.Percent( Normal.x * 100f - 3.84f );
        CH.Style.Top = Length.Percent( Normal.y * 100f - size );
    }
}
