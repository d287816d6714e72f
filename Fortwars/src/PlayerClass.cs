/*
 * Defines an editor asset type, saved with the .class extension, holding a class's name,
 * description, icon, weapon data, movement speeds, health, jump force and ability prefab; IsHidden
 * is a flag that defaults to false.
 */
using Sandbox;

namespace Fortwars;

[AssetType(Name = "Player Class", Extension = "class")]
public sealed class PlayerClass : GameResource {
    public WeaponData WeaponData { get; set; }
    public string ClassName { get; set; }
    public string ClassDescription { get; set; }
    public string IconName { get; set; }
    public int WalkSpeed { get; set; } = 300;
    public int RunSpeed { get; set; } = 450;
    public int Health { get; set; } = 100;
    public int JumpForce { get; set; } = 350;

    public GameObject AbilityPrefab { get; set; }
    public bool IsHidden { get; set; } = false;

    protected override Bitmap CreateAssetTypeIcon( int width, int height ) {
        return CreateSimpleAssetTypeIcon("person", width, height);
    }
}
