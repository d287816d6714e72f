namespace BNB;

/// <summary>
/// Building blocks. Count is how many the owner holds; the drill adds one per voxel it empties.
/// </summary>
public class BlockGear : Equipment
{
	[Property, Sync] public int Count { get; set; }
}
