using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Fortwars;

public class Crosshair : PanelComponent
{
	[Sync, Property, TextArea]
	public string CFileName { get; set; }

	[Sync, Property, DefaultValue( 100 )]
	[Description( "Size parameter for the component (Units)" )]
	[Range( 5, 1000 ), Step( 5 )]
	public int Csize { get; set; } = 100;

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		// Nothing renders without an image name or while the local player holds nothing.
		if ( string.IsNullOrWhiteSpace( CFileName ) )
			return;

		if ( !GetHeldItem().IsValid() )
			return;

		builder.OpenElement( 0, "root", null );
		builder.OpenElement( 1, "div", null );
		builder.AddAttribute( 2, "class", "title" );
		// With Csize 100 this gives "background-size: 100px;".
		builder.AddAttribute( 3, "style", "background-image: url(\\UI\\Images\\" + CFileName + "); background-size: " + Csize.ToString() + "px;" );
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// the hash determines if the system should be rebuilt. If it changes, it will be rebuilt
	/// </summary>
	protected override int BuildHash() => System.HashCode.Combine( CFileName, Csize, GetHeldItem() );

	/// <summary>
	/// This is null when there is no local player. It feeds the hash, so a change of held item
	/// rebuilds the crosshair.
	/// </summary>
	private GameObject GetHeldItem()
	{
		return PlayerController.Local?.Inventory.CurrentItem;
	}

}
