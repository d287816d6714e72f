/*
 * Asset type saved as .gamemode files that describes one gamemode: its name, a multi-line
 * description, the prefab it uses, flags to hide it or keep it out of votes, and a priority
 * number.
 */
using Sandbox;

namespace Fortwars;

/// <summary>
/// A gamemode resource that defines the gamemode "package".
/// </summary>
[AssetType( Name = "Gamemode", Extension = "gamemode" )]
public sealed class GamemodeResource : GameResource
{
	public string GamemodeName { get; set; }
	[TextArea] public string GamemodeDescription { get; set; }
	public GameObject GamemodePrefab { get; set; }
	[DefaultValue( false )] public bool IsHidden { get; set; }
	[DefaultValue( false )] public bool HideFromVote { get; set; }

	[DefaultValue(0)] public int Priority { get; set; }

	protected override Bitmap CreateAssetTypeIcon( int width, int height )
	{
		// The editor icon is the built-in "gamepad" icon at the size asked for.
		return CreateSimpleAssetTypeIcon( "gamepad", width, height );
	}
}
