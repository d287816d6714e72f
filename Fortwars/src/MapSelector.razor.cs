/*
 * Backs a panel where a gamemode is chosen from a dropdown and a chosen map's scene is loaded.
 * Each render rebuilds the options from every GamemodeResource and reselects the stored one, and
 * picking an option stores it back.
 */
using System.Collections.Generic;
using System.Linq;
using Sandbox;
using Sandbox.UI;
namespace Fortwars;

public partial class MapSelector : Panel
{
	private DropDown GamemodeDropdown { get; set; }
	private GamemodeResource SelectedGamemode { get; set; } = ResourceLibrary.Get<GamemodeResource>( "gamemodes/fortwars.gamemode" );

	public MapInfo SelectedMap { get; set; }

	public void StartScene()
	{
		// The ?. skips the call when no manager is current, but the scene still loads.
		GameSystemManager.Current?.SetMapInfo( SelectedMap );
		Scene.Load( SelectedMap.MapScene );
	}

	protected override void OnAfterTreeRender( bool firstTime )
	{
		base.OnAfterTreeRender( firstTime );

		var options = ResourceLibrary.GetAll<GamemodeResource>().Select( x => new Option()
		{
			Title = x.GamemodeName,
			Value = x
		} ).ToList();

		if ( GamemodeDropdown is null ) return;
		GamemodeDropdown.Options = options;
		// Options match by reference, so with no match Selected becomes null.
		GamemodeDropdown.Selected = options.FirstOrDefault( x => x.Value == SelectedGamemode );
	}

	private void OnSelect( string value )
	{
		SelectedGamemode = (GamemodeResource)GamemodeDropdown.Selected.Value;
	}
}
