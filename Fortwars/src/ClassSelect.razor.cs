/*
 * Builds a class picker panel that lists every player class resource, hiding those flagged hidden
 * unless running in the editor. Clicking a class toggles SelectedClass, which drives the
 * highlight, the description pane and the close button's visibility on the next render. The
 * description's Select button and the close button both go through SelectClass, which gives the
 * class to Inventory and deletes the panel. Close shows a reminder popup, falls back to the first
 * class resource when nothing is selected, and deletes the panel.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.UI;

namespace Fortwars;

[StyleSheet]
public class ClassSelect : Panel
{
    public Inventory Inventory { get; set; }
    public PlayerClass SelectedClass { get; set; }

    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        builder.OpenElement( 0, "root", null );

        builder.OpenElement( 1, "div", null );
        builder.AddAttribute( 2, "class", "main" );

        builder.OpenElement( 3, "div", null );
        builder.AddAttribute( 4, "class", "classes" );
        // Outside the editor, classes with IsHidden set never appear as choices.
        foreach ( var playerClass in ResourceLibrary.GetAll<PlayerClass>().Where( x => Game.IsEditor || !x.IsHidden ) )
        {
            builder.OpenElement( 5, "div", null );
            // Gives "class selected" for the current choice and "class " for the others, so only
            // one entry carries the highlight style.
            builder.AddAttribute( 6, "class", "class " + (SelectedClass == playerClass ? "selected" : "") );
            builder.AddAttribute( 7, "onclick", () => ToggleClass( playerClass ) );
            builder.AddContent( 8, playerClass.ClassName );

            builder.OpenElement( 10, "div", null );
            builder.AddAttribute( 11, "class", "icon " + (playerClass.IconName == null ? "hidden" : "") );
            builder.AddAttribute( 12, "style", "background-image: url(\\UI\\Images\\Icons\\" + playerClass.IconName + "); " );
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement( 14, "div", null );
        // The pane stays in the tree with a "hidden" class when nothing is selected, but its
        // contents are only emitted once a class is chosen.
        builder.AddAttribute( 15, "class", "description " + (SelectedClass == null ? "hidden" : "") );
        if ( SelectedClass != null )
        {
            builder.OpenElement( 16, "div", null );
            builder.AddAttribute( 17, "class", "header" );
            builder.AddContent( 18, SelectedClass.ClassName );
            builder.CloseElement();

            builder.OpenElement( 20, "div", null );
            builder.AddAttribute( 21, "class", "body" );
            builder.AddContent( 22, SelectedClass.ClassDescription );
            builder.CloseElement();

            builder.OpenElement( 24, "div", null );
            builder.AddAttribute( 25, "class", "class" );
            builder.AddAttribute( 26, "onclick", () => SelectClass( SelectedClass ) );
            builder.AddContent( 27, "Select" );
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement( 29, "div", null );
        builder.AddAttribute( 30, "class", "close " + (SelectedClass == null ? "hidden" : "") );
        // SelectClass deletes the panel on success, and Close still runs afterwards to show the
        // popup.
        builder.AddAttribute( 31, "onclick", () =>
        {
            SelectClass( SelectedClass );
            Close();
        } );
        builder.AddContent( 32, "close" );
        builder.CloseElement();

        builder.CloseElement();
    }

    //
    // Clicking on one of the tabs
    //
    public void ToggleClass( PlayerClass playerClass )
    {
        // Clicking the already selected class clears the selection, which hides the description
        // pane and the close button.
        if ( SelectedClass == playerClass )
        {
            SelectedClass = null;
            return;
        }
        SelectedClass = playerClass;
    }

    //
    // Select a class
    //
    public void SelectClass( PlayerClass playerClass )
    {
        // Returns silently without an inventory or a class, leaving the panel open.
        if ( !Inventory.IsValid() || playerClass == null )
        {
            return;
        }

        var player = PlayerController.Local;
        // While the local player is respawning the choice is refused and the panel stays open.
        if ( player.IsValid() && player.IsRespawning )
        {
            return;
        }

        Inventory.AddClass( playerClass );
        Delete();
    }

    //
    // Close the whole class select panel
    //
    public void Close()
    {
        PopupHolder.AddPopup( new Popup
        {
            Title = "You can open the class Menu at anytime by pressing M",
            Time = 10f
        } );
        // The fallback takes the first resource returned, whether or not it is hidden.
        if ( SelectedClass == null )
        {
            var firstClass = ResourceLibrary.GetAll<PlayerClass>().FirstOrDefault();
            if ( firstClass != null )
            {
                SelectedClass = firstClass;
                SelectClass(SelectedClass);
            }
        }
        Delete();
    }
}
