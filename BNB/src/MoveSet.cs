/*
 * Named weapon sets, backed by byte to keep values compact.
 */
namespace BNB;

public enum MoveSet : byte
{
	Kar98k,
	AssaultRifle,
	SubMachineGun,
	HMG,
	Shotgun,
	Revolver
}
