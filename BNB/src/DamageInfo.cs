namespace BNB;

/// <summary>
/// One hit on a <see cref="UnitComponent"/>. Inside BNB this name stands for this class, not the
/// engine's DamageInfo.
/// </summary>
public class DamageInfo
{
	public DamageType Type { get; init; }
	public int Damage { get; init; }
	public HitboxLimb Limb { get; init; }
	public UnitComponent Attacker { get; init; }
	public Equipment Gear { get; init; }
	public Vector3 HitPosition { get; init; }
	/// <summary> Hit position relative to the victim's position. </summary>
	public Vector3 LocalHitPosition { get; init; }
	public Vector3 LocalHitDirection { get; init; }
}
