/*
 * Runs a free-build mode without teams and with friendly fire on. On start it destroys existing
 * walls and, on the host only, turns off classic models and raises the custom prop limit to 100.
 * Each spawn hands the player a prop gun, physics gun and gravity gun, then opens class select.
 */
namespace Fortwars;

[TitleAttribute( "Sandbox" )]
public sealed class SandboxGamemode : Gamemode
{
	public override bool UseTeams() => false;

	public override bool ClearInventoryOnClassSelect() => true;
	public override bool GiveGravGunInClassSelect() => false;
	public override bool UseTeamSpawnPoints() => false;
	public override bool FriendlyFireEnabled() => true;

	protected override void OnStart()
	{
		base.OnStart();

		foreach ( var wall in Scene.GetAll<WallComponent>() )
		{
			if ( wall.IsValid() )
			{
				wall.GameObject.Destroy();
			}
		}

		// Only the host writes these game-system settings.
		if ( IsHost )
		{
			var gameSystem = GameSystem.GetGameSystem();

			if ( gameSystem.IsValid() )
			{
				gameSystem.ClassicModels = false;
				gameSystem.CustomPropLimit = 100;
			}
		}
	}

	public override void AfterPlayerClassSelect( Inventory inventory )
	{
		base.AfterPlayerClassSelect( inventory );

		// Adds the same three tools as OnPlayerSpawn, once the base class-select step has run.
		inventory.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "propgunsandbox" ) );
		inventory.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "physgun" ) );
		inventory.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "gravgun" ) );
	}

	public override void OnPlayerSpawn( GameObject gameObject )
	{
		base.OnPlayerSpawn( gameObject );

		// Only objects with an enabled Inventory get the tools and the class-select prompt.
		if ( gameObject.Components.TryGet( out Inventory inv, FindMode.EnabledInSelf ) )
		{
			inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "propgunsandbox" ) );
			inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "physgun" ) );
			inv.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == "gravgun" ) );

			inv.OpenClassSelect();
		}
	}
}
