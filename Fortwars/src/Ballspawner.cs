/*
 * Hides the attached model renderer once play starts, so the spawner stays visible only in the
 * editor.
 */
namespace Fortwars;

public sealed class Ballspawner : Component
{
	[Property] private ModelRenderer ModelRenderer { get; set; }
	
	protected override void OnStart()
	{
		bool isEditing = Game.ActiveScene.IsEditor;
		
		if ( !isEditing )
		{
			if ( ModelRenderer.IsValid() )
			{
				ModelRenderer.Enabled = false;
			}
		}
	}
}
