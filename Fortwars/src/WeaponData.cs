/*
 * Defines an editor asset type saved with the .weapons extension, holding a weapon's name, icon
 * texture and prefab reference.
 */
using Sandbox;
using Sandbox.Citizen;
using Sandbox.Diagnostics;
using System.Numerics;


namespace Fortwars;


[AssetType( Name = "Weapon Data", Extension = "weapons" )]
public sealed class WeaponData : GameResource
{
    public string Name { get; set; }
    public Texture Icon { get; set; }
    public GameObject WeaponPrefab { get; set; }
}
