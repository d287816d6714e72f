// Stand-in for the engine's citizen animation helper: passes movement to its renderer's parameters.
namespace Sandbox.Citizen;

public class CitizenAnimationHelper : Component
{
	public enum HoldTypes { None, Pistol, Rifle, Shotgun, HoldItem, Punch, Swing, RPG }

	[Property] public SkinnedModelRenderer Target { get; set; }

	public HoldTypes HoldType { get => Target?.Parameters.GetValueOrDefault( "holdtype" ) is int i ? (HoldTypes)i : HoldTypes.None; set => Target?.Set( "holdtype", (int)value ); }
	public bool IsGrounded { get => Target?.Parameters.GetValueOrDefault( "b_grounded" ) is true; set => Target?.Set( "b_grounded", value ); }

	public void WithVelocity( Vector3 velocity ) => Target?.Set( "move_speed", velocity.Length );
	public void WithWishVelocity( Vector3 velocity ) => Target?.Set( "wish_speed", velocity.Length );
}
