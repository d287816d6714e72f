/*
 * Defines an editor asset type stored in .sbprefab files. Each asset pairs a prefab with a display
 * name, an optional thumbnail or preview model, and a flag that keeps it out of the spawner menu.
 */
using Sandbox;

namespace Fortwars;

/// <summary>
/// Resource for storing sandbox mode prefabs
/// </summary>
[AssetType(Name = "Sandbox Mode Prefab", Extension = "sbprefab")]
public sealed class SandboxModePrefab : GameResource
{
    public string Name { get; set; } // Display name, e.g. Fridge
    public Texture? Thumb { get; set; } // Thumbnail icon
    public PrefabFile Prefab { get; set; } // Prefab file
    [DefaultValue( false )]
    public bool Hidden { get; set; } // If true, this prefab will be hidden from the spawner menu

    // In case the thumb is missing or not available
    public Model? Model { get; set; } // Preview model, for the spawn menu and spawn preview

    /// <summary>
    /// Gives this asset type the built-in "gamepad" icon at whatever size the editor asks for.
    /// </summary>
    protected override Bitmap CreateAssetTypeIcon( int width, int height )
    {
        return Resource.CreateSimpleAssetTypeIcon( "gamepad", width, height );
    }
}
