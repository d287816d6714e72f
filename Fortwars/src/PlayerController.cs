using Sandbox;
using Sandbox.Citizen;
using Sandbox.Events;

namespace Fortwars;

/// <summary>
/// The player root: movement and look from the owner's input, the class ability, spawn points,
/// and death and respawn through the HealthComponent's events.
/// </summary>
public sealed class PlayerController : Component, IGameEventHandler<DeathEvent>, IGameEventHandler<DamageEvent>, IGameEventHandler<PlayerReset>
{
	[Property] public GameObject Eye { get; set; }
	[Property] public GameObject Body { get; set; }
	[Property] public CitizenAnimationHelper AnimHelper { get; set; }
	[Property] public GameObject RespawnVisualPrefab { get; set; }
	[Property] public ShrimpleCharacterController.ShrimpleCharacterController shrimpleCharacterController { get; set; }

	/// <summary>
	/// Speeds and jump force; a picked class sets them.
	/// </summary>
	[Property] public float WalkSpeed { get; set; } = 300;
	[Property] public float RunSpeed { get; set; } = 450;
	[Property] public float JumpForce { get; set; } = 350;
	[Property] public float RespawnTime { get; set; } = 3f;
	/// <summary>
	/// Ability charge gained per second.
	/// </summary>
	[Property] public float AbilityRecharge { get; set; } = 10f;

	/// <summary>
	/// The player this client owns, or null.
	/// </summary>
	public static PlayerController Local => Game.ActiveScene?.GetLocal<PlayerController>().FirstOrDefault();

	public Connection Owner => Network.Owner;
	public Inventory Inventory => Components.Get<Inventory>();
	public TeamComponent TeamComponent => Components.Get<TeamComponent>();
	public HealthComponent HealthComponent => Components.Get<HealthComponent>();
	/// <summary>
	/// The ability of the picked class (cloned from its AbilityPrefab).
	/// </summary>
	public ClassAbility Ability { get; set; }

	[Sync] public Angles EyeAngles { get; set; }
	public float OverrideFOV { get; set; }
	public bool Noclip { get; set; }
	/// <summary>
	/// Kept as the "respawning" tag, which shots and projectiles pass through.
	/// </summary>
	[Sync] public bool IsRespawning
	{
		get => Tags.Has( "respawning" );
		set
		{
			if ( value ) Tags.Add( "respawning" );
			else Tags.Remove( "respawning" );
		}
	}
	[Sync] public int Kills { get; set; }
	[Sync] public int Deaths { get; set; }
	[Sync] public float AbilityBar { get; set; } = 100f;
	/// <summary>
	/// A spawn point the player set with SetSpawnPoint; used before the team spawns.
	/// </summary>
	public GameObject RespawnPoint { get; set; }

	protected override void OnUpdate()
	{
		if ( !IsProxy )
		{
			AbilityBar = Math.Min( AbilityBar + AbilityRecharge * Time.Delta, 100f );
			if ( !IsRespawning ) UpdateInput();
		}

		if ( Eye.IsValid() ) Eye.WorldRotation = EyeAngles;
		if ( Body.IsValid() ) Body.WorldRotation = new Angles( 0, EyeAngles.yaw, 0 );
	}

	private void UpdateInput()
	{
		var look = EyeAngles + Input.AnalogLook;
		EyeAngles = look.WithPitch( look.pitch.Clamp( -89f, 89f ) );

		Move();

		if ( Ability.IsValid() )
		{
			Ability.OnPlayerUpdateInternal( this );
			if ( Input.Pressed( "ActivateAbility" ) && Ability.CanUse( this ) ) Ability.OnActivateInternal( this );
		}

		if ( Input.Pressed( "FWmenu" ) ) Inventory?.OpenClassSelect();
		if ( Input.Pressed( "SetSpawnPoint" ) ) SelectSpawnPoint();
	}

	private void Move()
	{
		var yaw = new Angles( 0, EyeAngles.yaw, 0 ).ToRotation();
		var move = Input.AnalogMove;
		var speed = Input.Down( "run" ) ? RunSpeed : WalkSpeed;

		if ( Noclip )
		{
			WorldPosition += (EyeAngles.Forward * move.x + yaw.Left * move.y) * speed * 2 * Time.Delta;
			return;
		}

		if ( !shrimpleCharacterController.IsValid() ) return;

		var wish = yaw.Forward * move.x + yaw.Left * move.y;
		if ( wish.Length > 1 ) wish = wish.Normal;
		shrimpleCharacterController.WishVelocity = wish * speed;

		if ( Input.Pressed( "jump" ) && shrimpleCharacterController.IsOnGround )
		{
			shrimpleCharacterController.Punch( Vector3.Up * JumpForce );
			GameEvent.Dispatch( GameObject, new JumpEvent() );
		}

		shrimpleCharacterController.Move();
	}

	/// <summary>
	/// Sets a respawn point where the player stands, or removes the one that is set, as the
	/// gamemode allows.
	/// </summary>
	private void SelectSpawnPoint()
	{
		var gamemode = GameSystem.GetGamemode();
		if ( !gamemode.IsValid() ) return;

		if ( RespawnPoint.IsValid() && gamemode.DestroySpawnPointIfSet() )
		{
			RespawnPoint.Destroy();
			RespawnPoint = null;
		}
		else if ( gamemode.AllowSpawnPointSelection() )
		{
			if ( RespawnPoint.IsValid() ) RespawnPoint.Destroy();
			RespawnPoint = new GameObject( "RespawnPoint" ) { WorldPosition = WorldPosition, WorldRotation = new Angles( 0, EyeAngles.yaw, 0 ) };
		}
	}

	public bool CanUseAbility( float amount ) => AbilityBar >= amount;

	public void UseAbility( float amount )
	{
		AbilityBar = Math.Max( AbilityBar - amount, 0f );
	}

	void IGameEventHandler<DamageEvent>.OnGameEvent( DamageEvent e )
	{
		// Only the victim's own client sees its damage.
		if ( !IsProxy ) Scene.Dispatch( new PlayerDamage( this, e ) );
	}

	void IGameEventHandler<DeathEvent>.OnGameEvent( DeathEvent e )
	{
		Deaths++;

		var killer = e.Attacker?.Root?.Components.Get<PlayerController>();
		if ( killer.IsValid() && killer != this ) killer.AddKill();

		BroadcastDeath( e.Attacker );
		Hide();
		Invoke( RespawnTime, Respawn );
	}

	void IGameEventHandler<PlayerReset>.OnGameEvent( PlayerReset e )
	{
		Hide();
		MoveToSpawn();
	}

	[Rpc.Broadcast]
	private void BroadcastDeath( GameObject attacker )
	{
		Scene.Dispatch( new PlayerDeath( this, attacker ) );
	}

	[Rpc.Owner]
	private void AddKill()
	{
		Kills++;
		Components.Get<KillStreakTracker>()?.OnKill();
		IncrementStat( "kills" );
	}

	/// <summary>
	/// Hides the body and the held item and stops item switching until the player is back.
	/// </summary>
	private void Hide()
	{
		IsRespawning = true;
		BroadcastEnable( Body, false );
		if ( !Inventory.IsValid() ) return;
		Inventory.CanSwitch = false;
		BroadcastEnable( Inventory.CurrentItem, false );
	}

	public void Respawn()
	{
		if ( !this.IsValid() ) return;

		HealthComponent?.ResetHealth();
		if ( Inventory.IsValid() ) Inventory.CanSwitch = true;
		BroadcastEnable( Body, true );

		GameSystem.GetGamemode()?.OnPlayerSpawn( GameObject );
		MoveToSpawn();

		Inventory?.ChangeItem( Inventory.Index, Inventory.Items );
		HealthComponent?.GiveSpawnProtection();
		IsRespawning = false;

		BroadcastRespawnVisual( WorldPosition, HUD.TeamColor( TeamComponent?.Team ?? Team.None ) );
	}

	/// <summary>
	/// The set respawn point, else the team's spawn points when the mode uses them, else the
	/// free-for-all ones.
	/// </summary>
	private void MoveToSpawn()
	{
		if ( RespawnPoint.IsValid() )
			SetWorld( new Transform( RespawnPoint.WorldPosition, RespawnPoint.WorldRotation ) );
		else if ( GameSystem.GetGamemode()?.UseTeamSpawnPoints() ?? false )
			TeleportToTeamSpawnPoint();
		else
			SpawnAt( Scene.GetAll<TeamSpawnPoint>().Where( x => x.Tags.Has( "deathmatch" ) ) );
	}

	public void TeleportToTeamSpawnPoint()
	{
		var team = TeamComponent?.Team ?? Team.None;
		SpawnAt( Scene.GetAll<TeamSpawnPoint>().Where( x => x.Team == team ) );
	}

	/// <summary>
	/// A random one of the given spawn points, or of all of them when none is given.
	/// </summary>
	public void SpawnAt( IEnumerable<TeamSpawnPoint> preferred )
	{
		var spawns = preferred.ToList();
		if ( spawns.Count == 0 ) spawns = Scene.GetAll<TeamSpawnPoint>().ToList();
		if ( spawns.Count > 0 ) SetWorld( Game.Random.FromList( spawns ).WorldTransform );
	}

	[Rpc.Owner]
	public void SetWorld( Transform transform )
	{
		WorldPosition = transform.Position;
		EyeAngles = new Angles( 0, transform.Rotation.Yaw(), 0 );
		if ( shrimpleCharacterController.IsValid() ) shrimpleCharacterController.Velocity = Vector3.Zero;
		Transform.ClearInterpolation();
	}

	[Rpc.Owner]
	public void ApplyExplosionKnockback( Vector3 force )
	{
		if ( shrimpleCharacterController.IsValid() ) shrimpleCharacterController.Punch( force );
	}

	[Rpc.Broadcast]
	public void BroadcastEnable( GameObject gameObject, bool enabled )
	{
		if ( gameObject.IsValid() ) gameObject.Enabled = enabled;
	}

	[Rpc.Broadcast]
	private void BroadcastRespawnVisual( Vector3 position, Color tint )
	{
		if ( !RespawnVisualPrefab.IsValid() ) return;
		var visual = RespawnVisualPrefab.Clone( position, Rotation.Identity );
		if ( visual.Components.TryGet<RespawnVisual>( out var respawnVisual ) ) respawnVisual.TeamTint = tint;
	}

	/// <summary>
	/// Records a stat; only the owner records its own stats.
	/// </summary>
	public void IncrementStat( string name, int amount = 1 )
	{
		if ( IsProxy ) return;
		Sandbox.Services.Stats.Increment( name, amount );
	}

	/// <summary>
	/// The wins stat, plus the current mode's stat that the leaderboard reads.
	/// </summary>
	[Rpc.Owner]
	public void IncrementWinStat()
	{
		IncrementStat( "wins" );

		var modeStat = GameSystem.GetGamemode() switch
		{
			FortwarsMode => "OG-wins",
			Deathmatch => "DM-wins",
			TDM => "TDM-wins",
			_ => null
		};
		if ( modeStat != null ) IncrementStat( modeStat );
	}
}
