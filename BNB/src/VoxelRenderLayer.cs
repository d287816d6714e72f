/*
 * Byte-backed render layers for voxels; only Default exists, at zero.
 */
namespace BNB;

public enum VoxelRenderLayer : byte
{
	Default
}
