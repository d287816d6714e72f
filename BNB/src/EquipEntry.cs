namespace BNB;

/// <summary>
/// One entry of the equipment registry. The default value has no ID and is not valid.
/// </summary>
public readonly record struct EquipEntry
{
	public string ID { get; init; }
	public string Name { get; init; }
	/// <summary> Image path. </summary>
	public string Icon { get; init; }
	public LoadoutSlot Slot { get; init; }

	public bool IsValid => !string.IsNullOrEmpty( ID );
}
