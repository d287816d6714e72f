/*
 * Runs the game ball: it tints its model and light by owning team and sends the ball back to the
 * first Ballspawner when it falls below z = -1000 or when any listed game-state event arrives.
 * Throw and punt events refill a rebound allowance from fw_backboard_count, as do drops when
 * fw_backboard_onlyonlaunch is false. OnCollisionStart computes a scripted rebound velocity and
 * OnCollisionStop applies it. Destroying the ball during a building or fighting state asks the
 * game system for a new one.
 */
using Sandbox;
using System.Linq;

namespace Fortwars;

public sealed class RollerMine : Component, Component.ICollisionListener,
	IGameEventHandler<OnDrop>, IGameEventHandler<OnThrow>, IGameEventHandler<OnPunt>,
	IGameEventHandler<OnGameEnd>, IGameEventHandler<OnBuildMode>, IGameEventHandler<OnFightMode>, IGameEventHandler<OnGameOvertimeBuild>,
	IGameEventHandler<OnGameOvertimeFight>, IGameEventHandler<OnGameWaiting>
{
	[DevVar, ConVar( Help = "Number of \"perfect bounces\" the ball performs before becoming physically accurate. -1 = always." ), DefaultValue( 0 )] public static int fw_backboard_count { get; set; }
	[DevVar, ConVar( Help = "Amount of velocity preserved when backboarding." ), DefaultValue( 0.4f )] public static float fw_backboard_velocity { get; set; }
	[DevVar, ConVar( Help = "If true, ball only backboards when punted. Otherwise, ball backboards every time it is dropped by a player." ), DefaultValue( true )] public static bool fw_backboard_onlyonlaunch { get; set; }

	[RequireComponent] private FortwarsProp Prop { get; set; }

	[Property] public Rigidbody Rigidbody { get; set; }
	[Property] private ModelRenderer BallModel { get; set; }
	[Property] private PointLight BallLight { get; set; }

	/// <summary>
	/// True while the allowance is positive, or always when fw_backboard_count is negative. With
	/// the default count of 0, ResetBackboarding sets the allowance to 0, so no rebound happens.
	/// </summary>
	public bool CanBackboard => backboardAllowance > 0 || fw_backboard_count < 0;
	private int backboardAllowance { get; set; }
	/// <summary>
	/// Set when a rebound is computed, so later contacts before the stop don't overwrite it and
	/// OnCollisionStop knows to apply it.
	/// </summary>
	private bool backboardOutOfThisCollision { get; set; }
	private Vector3 collisionVelocityOverwrite { get; set; }

	protected override void OnStart()
	{
		var spawner = Scene.GetAll<Ballspawner>()?.FirstOrDefault();
		if ( spawner.IsValid() && Rigidbody.IsValid() )
		{
			WorldPosition = spawner.WorldPosition;
			Rigidbody.MotionEnabled = true;
		}
		else
		{
			Log.Info( "ballspawn GameObject not found!" );
		}
	}

	protected override void OnUpdate()
	{

		if ( BallModel.IsValid() && BallLight.IsValid() )
		{
			BallModel.Tint = GetTeamColor( Prop.OwningTeam );
			BallLight.LightColor = GetTeamColor( Prop.OwningTeam );
		}

		if ( WorldPosition.z <= -1000 )
		{
			ResetPosition();
		}

		// A moment after a reset the ball is set moving again, from rest.
		if ( waitingToSetDynamic && timeSinceReset > 0.1f && pendingDynamicObject.IsValid() && Rigidbody.IsValid() )
		{
			waitingToSetDynamic = false;
			Rigidbody.Velocity = Vector3.Zero;
			Rigidbody.MotionEnabled = true;
		}
	}

	void IGameEventHandler<OnThrow>.OnGameEvent( OnThrow args )
	{
		ResetBackboarding();
	}

	void IGameEventHandler<OnPunt>.OnGameEvent( OnPunt args )
	{
		ResetBackboarding();
	}

	void IGameEventHandler<OnDrop>.OnGameEvent( OnDrop args )
	{
		if ( fw_backboard_onlyonlaunch )
			return;

		ResetBackboarding();
	}

	void Component.ICollisionListener.OnCollisionStart( Collision collision )
	{
		if ( CanBackboard && !backboardOutOfThisCollision )
		{
			var velocity = collision.Contact.Speed;
			Log.Info( velocity.Length );
			var i = velocity.Normal;
			var n = -collision.Contact.Normal;
			// Mirrors the unit incoming direction across the contact plane, then scales it to the
			// incoming speed times fw_backboard_velocity. Negating n doesn't change the result,
			// since n appears twice. Example: speed (10,0,0) with a normal along x and a factor of
			// 0.4 gives dir (-4,0,0), and the stored value is (4,0,0).
			var dir = (i - 2 * n * i.Dot( n )) * velocity.Length * fw_backboard_velocity;

			collisionVelocityOverwrite = -dir;
			backboardOutOfThisCollision = true;
		}
	}

	void Component.ICollisionListener.OnCollisionStop( CollisionStop stop )
	{
		if ( !backboardOutOfThisCollision || !CanBackboard ) return;

		// Applied when contact ends, so it replaces whatever velocity the physics gave the ball.
		// Each applied rebound uses up one allowance.
		Rigidbody.Velocity = collisionVelocityOverwrite;
		backboardAllowance--;
		backboardOutOfThisCollision = false;
	}

	Color GetTeamColor( Team team )
	{
		return team switch
		{
			Team.Red => Color.Red,
			Team.Blue => Color.Blue,
			Team.Yellow => Color.Yellow,
			Team.Green => Color.Green,
			_ => Color.White
		};
	}

	private TimeSince timeSinceReset;
	private bool waitingToSetDynamic;
	private GameObject pendingDynamicObject;

	[Rpc.Owner]
	public void ResetPosition()
	{
		var spawner = Scene.GetAll<Ballspawner>()?.FirstOrDefault();

		// Ends the grab on every Gravgun in the scene before the ball is moved.
		foreach ( var g in Scene.GetAll<Gravgun>() ?? Enumerable.Empty<Gravgun>() )
		{
			g.GrabEnd();
		}

		if ( spawner.IsValid() )
		{
			// Clearing interpolation makes the move a jump instead of a blend from the old
			// position.
			Transform.ClearInterpolation();
			WorldPosition = spawner.WorldPosition;
			// Any leftover velocity is discarded, because OnUpdate zeroes it before turning motion
			// back on.
			Rigidbody.MotionEnabled = false;

			timeSinceReset = 0f;
			waitingToSetDynamic = true;
			pendingDynamicObject = GameObject;
		}
	}

	public void ResetBackboarding()
	{
		// A negative count gives a negative allowance, which still passes CanBackboard through the
		// count check.
		backboardAllowance = fw_backboard_count;
	}

	protected override void OnDestroy()
	{
		if ( Scene.IsValid() && Scene.GetAll<PlayerController>() != null )
		{
			var gm = GameSystem.GetGamemode();
			if ( !gm.IsValid() || gm is not FortwarsMode fw )
				return;
			// Only these four states request a replacement ball; in any other state the ball stays
			// gone.
			if ( fw.CurrentPlayingState == FortwarsMode.PlayingState.OvertimeFighting ||
				fw.CurrentPlayingState == FortwarsMode.PlayingState.Fighting ||
				fw.CurrentPlayingState == FortwarsMode.PlayingState.Building ||
				fw.CurrentPlayingState == FortwarsMode.PlayingState.OvertimeBuilding )
				GameSystem.GetGameSystem()?.RespawnBall( false );
		}
	}

	/// <summary>
	/// Each game-state event below also sends the ball back to the spawner through the owner RPC.
	/// </summary>
	void IGameEventHandler<OnGameEnd>.OnGameEvent( OnGameEnd eventArgs )
	{
		ResetPosition();
	}

	void IGameEventHandler<OnBuildMode>.OnGameEvent( OnBuildMode eventArgs )
	{
		ResetPosition();
	}

	void IGameEventHandler<OnFightMode>.OnGameEvent( OnFightMode eventArgs )
	{
		ResetPosition();
	}

	void IGameEventHandler<OnGameOvertimeBuild>.OnGameEvent( OnGameOvertimeBuild eventArgs )
	{
		ResetPosition();
	}

	void IGameEventHandler<OnGameOvertimeFight>.OnGameEvent( OnGameOvertimeFight eventArgs )
	{
		ResetPosition();
	}

	void IGameEventHandler<OnGameWaiting>.OnGameEvent( OnGameWaiting eventArgs )
	{
		ResetPosition();
	}
}
