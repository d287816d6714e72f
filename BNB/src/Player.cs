namespace BNB;

/// <summary>
/// The pawn of a client (or a bot). Its equipment sits on its own objects; one piece is deployed at a
/// time and updated from here every tick.
/// </summary>
public class Player : Component
{
	[Property] public CameraComponent Camera { get; set; }
	/// <summary> Third-person body. </summary>
	[Property] public SkinnedModelRenderer Renderer { get; set; }
	/// <summary> Third-person model of the deployed gear. </summary>
	[Property] public SkinnedModelRenderer WorldGear { get; set; }
	/// <summary> Bots take no input; their gear is driven through TryAttack. </summary>
	[Property] public bool IsBot { get; set; }
	[Property] public float WalkSpeed { get; set; } = 200f;

	[Sync] public bool Sprinting { get; set; }
	[Sync] public bool ThrowingGrenade { get; set; }
	public Equipment Deployed { get; private set; }

	public UnitComponent Unit => Components?.Get<UnitComponent>( FindMode.EverythingInSelfAndDescendants );
	public bool IsAlive => Unit is { IsValid: true, IsAlive: true };
	public Ray ViewRay => Unit is { IsValid: true } unit ? unit.ViewRay : new Ray( WorldPosition, WorldRotation.Forward );
	public Inventory Inventory => new( this );

	/// <summary> Holsters the deployed equipment and deploys this one (null just holsters). </summary>
	public void Deploy( Equipment equipment )
	{
		if ( Deployed == equipment ) return;
		if ( Deployed.IsValid() ) Deployed.OnHolster( this );

		Deployed = equipment;
		if ( equipment.IsValid() ) equipment.EquipState = EquipState.Deployed;
	}

	protected override void OnUpdate()
	{
		if ( !IsProxy && !IsBot && Unit is { IsValid: true } unit )
		{
			Sprinting = Input.Down( InputAction.SPRINT );
			var look = Camera.IsValid() ? Camera.WorldRotation : WorldRotation;
			unit.ViewRay = new Ray( Camera.IsValid() ? Camera.WorldPosition : WorldPosition, look.Forward );

			// Walk on the ground plane where the view faces, slowed by the deployed gear.
			var move = Input.AnalogMove;
			var wish = (look * move).WithZ( 0 ).Normal * move.Length * WalkSpeed;
			unit.SimulateMovement( wish * (Deployed.IsValid() ? Deployed.MoveSpeedScale : 1f), Sprinting );
		}

		if ( Deployed.IsValid() && Deployed.IsDeployed )
		{
			Deployed.EquippedUpdate();
			Deployed.Simulate();
		}
	}
}

/// <summary> A player's equipment: the Equipment components on the player's objects. </summary>
public class Inventory
{
	private readonly Player _player;

	public Inventory( Player player ) => _player = player;

	public T Get<T>() where T : Equipment => _player.Components?.Get<T>( FindMode.EverythingInSelfAndDescendants );
}
