namespace Fortwars;

/// <summary>
/// attack2 grabs the prop or ball in reach in front of the owner and holds it while attack2 is
/// down; attack1 throws what is held, or punts what is in front when nothing is held. Each event
/// is dispatched on the object it acts on.
/// </summary>
public sealed class Gravgun : Item
{
	[Property] public float Reach { get; set; } = 300f;
	[Property] public float HoldDistance { get; set; } = 100f;
	[Property] public float ThrowForce { get; set; } = 1000f;
	[Property] public float PuntForce { get; set; } = 1500f;

	public Rigidbody Held { get; private set; }
	private float _ballTime;

	protected override void OnUpdate()
	{
		if ( IsProxy || !Owner.IsValid() ) return;

		if ( !Held.IsValid() )
		{
			Held = null;
			if ( Input.Pressed( "attack2" ) ) Grab();
			else if ( Input.Pressed( "attack1" ) ) Punt();
		}
		else if ( Input.Pressed( "attack1" ) ) Throw();
		else if ( !Input.Down( "attack2" ) ) GrabEnd();
		else Hold();
	}

	protected override void OnDisabled()
	{
		GrabEnd();
	}

	/// <summary>
	/// Releases whatever is held and tells it it was dropped.
	/// </summary>
	public void GrabEnd()
	{
		if ( !Held.IsValid() ) { Held = null; return; }
		GameEvent.Dispatch( Release(), new OnDrop( Owner ) );
	}

	private Rigidbody FindTarget()
	{
		var eye = Owner.Eye.WorldPosition;
		var tr = Scene.Trace.Ray( eye, eye + Owner.EyeAngles.Forward * Reach ).Radius( 16f )
			.IgnoreGameObjectHierarchy( Owner.GameObject )
			.WithoutTags( "player" )
			.Run();
		return tr.Hit && tr.GameObject.IsValid() ? tr.GameObject.Components.Get<Rigidbody>( FindMode.EverythingInSelfAndAncestors ) : null;
	}

	private static void Free( Rigidbody rb )
	{
		rb.GameObject.Network.TakeOwnership();
		rb.MotionEnabled = true;
	}

	private void Grab()
	{
		var rb = FindTarget();
		if ( !rb.IsValid() ) return;

		Free( rb );
		rb.Tags.Add( "grabbedgrav" );
		Held = rb;
		GameEvent.Dispatch( rb.GameObject, new OnGrab( Owner ) );
	}

	private void Hold()
	{
		Held.WorldPosition = Owner.Eye.WorldPosition + Owner.EyeAngles.Forward * HoldDistance;
		Held.Velocity = Vector3.Zero;

		// The held ball takes the holder's team (its colour) and counts ball time for that team.
		if ( !Held.Components.TryGet<RollerMine>( out _ ) || !Held.Components.TryGet<FortwarsProp>( out var prop ) ) return;
		var team = Owner.TeamComponent?.Team ?? Team.None;
		prop.SetOwningTeam( team );
		GameSystem.GetGameSystem()?.AddBallTime( team, Time.Delta );

		_ballTime += Time.Delta;
		if ( _ballTime < 1f ) return;
		_ballTime -= 1f;
		Owner.IncrementStat( "ball-time" );
	}

	private void Throw()
	{
		var rb = Held;
		var obj = Release();
		rb.Velocity = Owner.EyeAngles.Forward * ThrowForce;
		GameEvent.Dispatch( obj, new OnThrow( Owner ) );
	}

	private void Punt()
	{
		var rb = FindTarget();
		if ( !rb.IsValid() ) return;

		Free( rb );
		rb.Velocity = Owner.EyeAngles.Forward * PuntForce;
		GameEvent.Dispatch( rb.GameObject, new OnPunt( Owner ) );
	}

	private GameObject Release()
	{
		var obj = Held.GameObject;
		obj.Tags.Remove( "grabbedgrav" );
		Held = null;
		return obj;
	}
}
