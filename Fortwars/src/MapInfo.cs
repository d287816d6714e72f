/*
 * Defines a "mapinfo" asset resource holding per-map data: a display name, thumbnail texture, a
 * four-team flag and the scene to load.
 */
using Sandbox;
using System.ComponentModel;

namespace Fortwars;

[AssetType( Name = "Map Info", Extension = "mapinfo" )]
public sealed class MapInfo : GameResource
{
	public string MapName { get; set; }
	public Texture Thumb { get; set; }

	/// <summary>
	/// Declares false as this flag's default value.
	/// </summary>
	[DefaultValue( false )]
	public bool FourTeams { get; set; }

	public SceneFile MapScene { get; set; }

	protected override Bitmap CreateAssetTypeIcon( int width, int height ) =>
		Resource.CreateSimpleAssetTypeIcon( "public", width, height );
}
