// The engine host's part, done in code: the prefabs the game names and its scenes (the editor's
// prefab and scene files are not part of this repository), built from the game's own components.
using System.Reflection;
using BNB;
using BNB.UI;
using Fortwars;
using Sandbox.Citizen;
using Inventory = Fortwars.Inventory;
using Team = Fortwars.Team;

namespace Host;

/// <summary>
/// Builds the contents of the game's prefabs and scenes in code. Prefab returns the object for a
/// path, and RegisterScene stores a builder that is later called with a Scene. Everything goes
/// through RegisterAll.
/// </summary>
public static class GameSetup
{
	/// <summary>
	/// MenuScene is registered below and also resolved as a SceneFile for the pause menu, so both
	/// uses share this one path.
	/// </summary>
	public const string MenuScene = "scenes/menu.scene";
	public const string StartupScene = "scenes/startup.scene";
	public const string BnbScene = "scenes/bnb.scene";

	/// <summary>
	/// The flag is set before any work is done. A second call therefore returns at once, even if
	/// the first call threw partway through.
	/// </summary>
	static bool registered;

	/// <summary>Registers every prefab and scene once.</summary>
	public static void RegisterAll()
	{
		if ( registered ) return;
		registered = true;
		RegisterPrefabs();
		EngineHost.RegisterScene( MenuScene, BuildMenu );
		// The startup scene is registered with an empty builder, so it loads with nothing in it.
		EngineHost.RegisterScene( StartupScene, _ => { } );
		// The main and quad maps share BuildMap and differ only in having two or four teams.
		EngineHost.RegisterScene( "scenes/main.scene", s => BuildMap( s, false ) );
		EngineHost.RegisterScene( "scenes/quad.scene", s => BuildMap( s, true ) );
		EngineHost.RegisterScene( BnbScene, BuildBnb );
	}

	static GameObject Prefab( string path ) => EngineHost.Prefab( path );
	static SoundEvent Sound( string path ) => ResourceLibrary.Get<SoundEvent>( path );

	/// <summary>
	/// The new object is made a child of the parent and placed at the given local position, which
	/// is zero by default.
	/// </summary>
	static GameObject Child( GameObject parent, string name, Vector3 position = default )
	{
		var go = new GameObject( parent, name );
		go.LocalPosition = position;
		return go;
	}

	/// <summary>Sets a property the editor would set, public or not.</summary>
	static void Set( object target, string name, object value ) =>
		target.GetType().GetProperty( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ).SetValue( target, value );

	/// <summary>
	/// Size goes into Scale and center offsets the box. Callers pass a center at half the height so
	/// the box stands on the origin: 72 tall with center z 36 spans 0 to 72.
	/// </summary>
	static BoxCollider Box( GameObject go, Vector3 size, Vector3 center = default, bool isStatic = false )
	{
		var box = go.AddComponent<BoxCollider>();
		box.Scale = size;
		box.Center = center;
		box.Static = isStatic;
		return box;
	}

	/// <summary>
	/// Fills the core prefab first with the game system, the camera with Aimbob, and the HUD
	/// components. It then fills the player, gamemode, weapon, ability, prop, projectile, NPC and
	/// effect prefabs. Prefabs are referenced by object, so one can be named before its own
	/// contents are added.
	/// </summary>
	static void RegisterPrefabs()
	{
		var core = Prefab( "prefabs/core.prefab" );
		var system = core.AddComponent<GameSystem>();
		system.PlayerPrefab = Prefab( "prefabs/player.prefab" );
		system.BallPrefab = Prefab( "prefabs/ball.prefab" );
		system.FightAlarmSound = Sound( "sounds/fight_alarm.sound" );
		system.WinMusicSound = Sound( "sounds/win_music.sound" );
		var camera = Child( core, "Camera" );
		camera.AddComponent<CameraComponent>();
		var aim = camera.AddComponent<Aimbob>();
		Set( aim, "Snappiness", 10f );
		Set( aim, "ReturnSpeed", 5f );
		var hud = Child( core, "Hud" );
		hud.AddComponent<HUD>();
		hud.AddComponent<PopupHolder>();
		// The pause menu gets the menu scene as a SceneFile resource looked up by the same
		// constant.
		hud.AddComponent<PauseMenu>().MenuScene = ResourceLibrary.Get<SceneFile>( MenuScene );
		hud.AddComponent<Killstreaks>();
		hud.AddComponent<CustomCrosshair>();
		hud.AddComponent<AdminMenu>();

		BuildPlayer( Prefab( "prefabs/player.prefab" ) );

		Prefab( "prefabs/gamemodes/fortwars.prefab" ).AddComponent<FortwarsMode>();
		Prefab( "prefabs/gamemodes/tdm.prefab" ).AddComponent<TDM>();
		Prefab( "prefabs/gamemodes/deathmatch.prefab" ).AddComponent<Deathmatch>();
		Prefab( "prefabs/gamemodes/gungame.prefab" ).AddComponent<GunGame>();
		Prefab( "prefabs/gamemodes/zombiesurvival.prefab" ).AddComponent<ZombieSurvival>().ZombiePrefab = Prefab( "prefabs/zombie.prefab" );
		Prefab( "prefabs/gamemodes/sandbox.prefab" ).AddComponent<SandboxGamemode>();

		// The arguments are name, damage, ammo, delay and automatic. The rifle, for example, does
		// 15 damage, holds 30 rounds and fires held at up to ten shots a second.
		Weapon( "pistol", 20, 12, 0.2f, false );
		Weapon( "rifle", 15, 30, 0.1f, true );
		Weapon( "sniper", 80, 5, 1f, false );
		Weapon( "shotgun", 45, 6, 0.8f, false ).Range = 800;
		// With ammo 0 the sword never uses ammo. A Range of 120 keeps its trace to melee reach.
		Weapon( "sword", 50, 0, 0.5f, false ).Range = 120;
		// With ProjectilePrefab set, Weapon.Fire launches and returns before any trace. A Damage
		// of 0 therefore never comes into play for these two.
		Weapon( "grenadier", 0, 6, 0.8f, false ).ProjectilePrefab = Prefab( "prefabs/grenade.prefab" );
		Weapon( "rocketman", 0, 4, 1f, false ).ProjectilePrefab = Prefab( "prefabs/rocket.prefab" );
		// All three prop gun variants place the same crate prefab.
		foreach ( var name in new[] { "propgun", "propgunsandbox", "propgun2" } )
			Prefab( $"prefabs/weapons/{name}.prefab" ).AddComponent<PropTool>().PropPrefab = Prefab( "prefabs/props/crate.prefab" );
		// The physgun gets only the base Item component.
		Prefab( "prefabs/weapons/physgun.prefab" ).AddComponent<Item>();
		Prefab( "prefabs/weapons/gravgun.prefab" ).AddComponent<Gravgun>();

		Prefab( "prefabs/abilities/juggernaut.prefab" ).AddComponent<Juggernaut>();
		Prefab( "prefabs/abilities/neo.prefab" ).AddComponent<NeoAbility>();
		Prefab( "prefabs/abilities/ninja.prefab" ).AddComponent<NinjaAbility>();
		Prefab( "prefabs/abilities/samurai.prefab" ).AddComponent<Samurai>();
		Prefab( "prefabs/abilities/slide.prefab" ).AddComponent<Slide>();

		// The ball is a rigid body with a sphere of radius 24 and a FortwarsProp. RollerMine is
		// wired to that body, that prop and its own model and light, partly through Set for
		// properties it does not expose.
		var ball = Prefab( "prefabs/ball.prefab" );
		var body = ball.AddComponent<Rigidbody>();
		ball.AddComponent<SphereCollider>().Radius = 24;
		var ballProp = ball.AddComponent<FortwarsProp>();
		var mine = ball.AddComponent<RollerMine>();
		mine.Rigidbody = body;
		Set( mine, "Prop", ballProp );
		Set( mine, "BallModel", ball.AddComponent<ModelRenderer>() );
		Set( mine, "BallLight", ball.AddComponent<PointLight>() );

		// The crate is a static 48-unit cube, tagged fwprop, with center z 24 so its bottom sits
		// at the origin, and 200 health.
		var crate = Prefab( "prefabs/props/crate.prefab" );
		crate.Tags.Add( "fwprop" );
		crate.AddComponent<ModelRenderer>();
		Box( crate, new Vector3( 48, 48, 48 ), new Vector3( 0, 0, 24 ), true );
		crate.AddComponent<FortwarsProp>().Health = 200;

		// Both projectiles get a rigid body, a sphere of radius 6 and a GrenadeObject that uses
		// the explosion prefab. Only the rocket also gets GuidedProjectile, which Weapon.Launch
		// fills with the gunner.
		Projectile( "prefabs/grenade.prefab" );
		Projectile( "prefabs/rocket.prefab" ).AddComponent<GuidedProjectile>();
		var explosion = Prefab( "prefabs/explosion.prefab" );
		explosion.AddComponent<ParticleEffect>();
		explosion.AddComponent<SelfDestruct>();

		var zombie = Prefab( "prefabs/zombie.prefab" );
		zombie.Tags.Add( "zombie" );
		Box( zombie, new Vector3( 32, 32, 72 ), new Vector3( 0, 0, 36 ) );
		// The name is qualified because the BNB namespace, also imported, has its own NPC, used
		// for the target dummy below.
		var npc = zombie.AddComponent<Fortwars.NPC>();
		npc.Agent = zombie.AddComponent<NavMeshAgent>();
		npc.AnimationHelper = zombie.AddComponent<CitizenAnimationHelper>();
		npc.AnimationHelper.Target = zombie.AddComponent<SkinnedModelRenderer>();
		npc.ZombieSound = zombie.AddComponent<SoundPointComponent>();
		// The same path is fetched twice: first as the NPC's ragdoll reference, then to fill in
		// that prefab's components.
		npc.Ragdoll = Prefab( "prefabs/zombie_ragdoll.prefab" );
		var ragdoll = Prefab( "prefabs/zombie_ragdoll.prefab" );
		ragdoll.AddComponent<SkinnedModelRenderer>();
		ragdoll.AddComponent<ModelPhysics>();
		Set( ragdoll.AddComponent<TimeSelfDestruct>(), "Seconds", 15f );
		ragdoll.AddComponent<FadeAfter>();

		var visual = Prefab( "prefabs/respawnvisual.prefab" );
		var rv = visual.AddComponent<RespawnVisual>();
		rv.SpawnSound = Sound( "sounds/respawn.sound" );
		// For i from 1 to 3, this creates child objects Particle1 to Particle3, each with a
		// ParticleEffect, and assigns each to the RespawnVisual property of the same name.
		for ( var i = 1; i <= 3; i++ )
			Set( rv, $"Particle{i}", Child( visual, $"Particle{i}" ).AddComponent<ParticleEffect>().GameObject );
		visual.AddComponent<SelfDestruct>();

		var target = Prefab( "prefabs/bnb/targetpractice.prefab" );
		target.AddComponent<TargetPracticeMan>();
		target.AddComponent<BNB.NPC>();
		target.AddComponent<UnitComponent>();
		Box( target, new Vector3( 32, 32, 72 ), new Vector3( 0, 0, 36 ) );
	}

	/// <summary>
	/// With ammo 0, UsesAmmo is off, so the weapon never runs dry. With ammo above 0, the weapon
	/// starts full: the pistol starts with 12 of 12.
	/// </summary>
	static Weapon Weapon( string name, int damage, int ammo, float delay, bool automatic )
	{
		var weapon = Prefab( $"prefabs/weapons/{name}.prefab" ).AddComponent<Weapon>();
		weapon.Damage = damage;
		weapon.UsesAmmo = ammo > 0;
		// The chained assignment gives MaxAmmo and Ammo the same value.
		weapon.Ammo = weapon.MaxAmmo = ammo;
		weapon.FireDelay = delay;
		weapon.Automatic = automatic;
		return weapon;
	}

	static GameObject Projectile( string path )
	{
		var go = Prefab( path );
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>().Radius = 6;
		go.AddComponent<GrenadeObject>().ExplosionPrefab = Prefab( "prefabs/explosion.prefab" );
		return go;
	}

	/// <summary>
	/// Puts together the player prefab: a 32x32x72 box standing on the origin, the controller with
	/// its character controller, and the inventory, team, health, streak, AFK, name tag and avatar
	/// components. An eye, a body and a flashlight are added as children.
	/// </summary>
	static void BuildPlayer( GameObject player )
	{
		player.Tags.Add( "player" );
		Box( player, new Vector3( 32, 32, 72 ), new Vector3( 0, 0, 36 ) );
		var controller = player.AddComponent<PlayerController>();
		// The controller's own field is pointed at the character controller component added to the
		// same object.
		controller.shrimpleCharacterController = player.AddComponent<ShrimpleCharacterController.ShrimpleCharacterController>();
		player.AddComponent<Inventory>();
		player.AddComponent<TeamComponent>();
		player.AddComponent<HealthComponent>();
		var streaks = player.AddComponent<KillStreakTracker>();
		// Each SoundEvent property on KillStreakTracker gets a sound path built from its name,
		// with "Sound" removed and the rest lowercased. A property named DoubleKillSound would
		// load sounds/killstreak/doublekill.sound.
		foreach ( var p in typeof( KillStreakTracker ).GetProperties().Where( p => p.PropertyType == typeof( SoundEvent ) ) )
			p.SetValue( streaks, Sound( $"sounds/killstreak/{p.Name.Replace( "Sound", "" ).ToLower()}.sound" ) );
		player.AddComponent<AFKChecker>();
		player.AddComponent<NameTag>();
		player.AddComponent<Avatar>();

		// The eye sits 64 units up, and Weapon traces and launches from Eye.WorldPosition.
		controller.Eye = Child( player, "Eye", new Vector3( 0, 0, 64 ) );
		controller.Body = Child( player, "Body" );
		var renderer = controller.Body.AddComponent<SkinnedModelRenderer>();
		controller.AnimHelper = controller.Body.AddComponent<CitizenAnimationHelper>();
		controller.AnimHelper.Target = renderer;
		var steps = player.AddComponent<Footsteps>();
		Set( steps, "Source", renderer );
		Set( steps, "StepSound", Sound( "sounds/footstep.sound" ) );
		// The flashlight hangs under the eye so it follows the view. It starts disabled, and the
		// Flashlight component holds it.
		var light = Child( controller.Eye, "Flashlight" );
		light.AddComponent<PointLight>();
		light.Enabled = false;
		player.AddComponent<Flashlight>().FlashlightObject = light;
		controller.RespawnVisualPrefab = Prefab( "prefabs/respawnvisual.prefab" );
	}

	/// <summary>
	/// The menu scene holds a camera and a main menu whose MainScene is resolved from the main
	/// map's path.
	/// </summary>
	static void BuildMenu( Scene scene )
	{
		var menu = Child( scene, "Menu" );
		menu.AddComponent<CameraComponent>();
		menu.AddComponent<MainMenu>().MainScene = ResourceLibrary.Get<SceneFile>( "scenes/main.scene" );
	}

	/// <summary>
	/// The ground is 6000 by 6000 and 20 thick, with center z -10, so its top face is at z 0.
	/// </summary>
	static void BuildMap( Scene scene, bool fourTeams )
	{
		var ground = Child( scene, "Ground" );
		ground.Tags.Add( "map" );
		Box( ground, new Vector3( 6000, 6000, 20 ), new Vector3( 0, 0, -10 ), true );

		// Team i uses bases[i]: Red at x -1500, Blue at x 1500, Yellow at y -1500 and Green at y
		// 1500. Two-team maps use only the first two.
		var teams = fourTeams ? new[] { Team.Red, Team.Blue, Team.Yellow, Team.Green } : new[] { Team.Red, Team.Blue };
		var bases = new[] { new Vector3( -1500, 0, 0 ), new Vector3( 1500, 0, 0 ), new Vector3( 0, -1500, 0 ), new Vector3( 0, 1500, 0 ) };
		for ( var i = 0; i < teams.Length; i++ )
		{
			// Each team gets two spawns 100 units apart across y. Red's are at (-1500, -50, 0) and
			// (-1500, 50, 0).
			for ( var j = 0; j < 2; j++ )
				Child( scene, $"{teams[i]} Spawn {j}", bases[i] + new Vector3( 0, j * 100 - 50, 0 ) ).AddComponent<TeamSpawnPoint>().Team = teams[i];
		}
		// The deathmatch spawns sit at half the base distance, for example (-750, 0, 0). All four
		// are placed even on two-team maps, and none is given a team.
		for ( var i = 0; i < 4; i++ )
		{
			var spawn = Child( scene, $"Deathmatch Spawn {i}", bases[i] * 0.5f );
			spawn.Tags.Add( "deathmatch" );
			spawn.AddComponent<TeamSpawnPoint>();
		}

		var spawner = Child( scene, "Ballspawner", new Vector3( 0, 0, 40 ) );
		var marker = spawner.AddComponent<ModelRenderer>();
		Set( spawner.AddComponent<Ballspawner>(), "ModelRenderer", marker );

		// The walls keep teams apart while building; the trigger under them removes props put there.
		var walls = Child( scene, "Walls" );
		walls.AddComponent<WallComponent>();
		// The walls stand at x -400 and 400, each 20 thick, 6000 long and 400 high. The 820-wide
		// trigger at x 0 spans -410 to 410, covering both walls and the gap between them.
		foreach ( var x in new[] { -400f, 400f } )
		{
			var wall = Child( walls, $"Wall {x}", new Vector3( x, 0, 0 ) );
			wall.AddComponent<ModelRenderer>();
			Box( wall, new Vector3( 20, 6000, 400 ), new Vector3( 0, 0, 200 ), true );
		}
		Trigger<WallTrigger>( walls, "WallTrigger", default, new Vector3( 820, 6000, 400 ) );

		// Falling off the ground ends in the kill volume under it; the hurt volume stands aside.
		Trigger<DeathTrigger>( scene, "DeathTrigger", new Vector3( 0, 0, -1200 ), new Vector3( 20000, 20000, 200 ) );
		// The damage volume is 200 by 200 by 100 and stands at (1000, 1000), away from the bases.
		Trigger<DamageTrigger>( scene, "DamageTrigger", new Vector3( 1000, 1000, 0 ), new Vector3( 200, 200, 100 ) );
	}

	/// <summary>A trigger box standing on position, with its listener.</summary>
	static void Trigger<T>( GameObject parent, string name, Vector3 position, Vector3 size ) where T : Component, new()
	{
		// The box center is raised by half the height, so the trigger stands on its position. The
		// death volume at z -1200, 200 tall, therefore spans -1200 to -1000.
		var go = Child( parent, name, position );
		Box( go, size, new Vector3( 0, 0, size.z / 2 ), true ).IsTrigger = true;
		go.AddComponent<T>();
	}

	/// <summary>
	/// Builds the voxel test scene, in which a locally owned pawn carries the drill, and a client
	/// object points at that pawn.
	/// </summary>
	static void BuildBnb( Scene scene )
	{
		// Not a Fortwars map: no core is spawned here.
		Child( scene, "LoadBlocker" ).AddComponent<LoadBlocker>();
		var map = Child( scene, "VoxelMap" ).AddComponent<VoxelMap>();
		// The floor is a 9 by 9 layer of voxels at z -1, from -4 to 4 on both axes.
		for ( var x = -4; x <= 4; x++ )
			for ( var y = -4; y <= 4; y++ )
				map.SetVoxel( new Vector3Int( x, y, -1 ) );
		// The wall is 5 voxels wide (y -2 to 2) and 3 high (z 0 to 2), standing at x 3.
		for ( var y = -2; y <= 2; y++ )
			for ( var z = 0; z <= 2; z++ )
				map.SetVoxel( new Vector3Int( 3, y, z ) );

		var pawn = Child( scene, "Pawn", new Vector3( 0, 0, 1 ) );
		var player = pawn.AddComponent<BNB.Player>();
		pawn.AddComponent<UnitComponent>();
		player.Camera = Child( pawn, "Camera", new Vector3( 0, 0, 64 ) ).AddComponent<CameraComponent>();
		player.Renderer = pawn.AddComponent<SkinnedModelRenderer>();
		player.WorldGear = Child( pawn, "WorldGear" ).AddComponent<SkinnedModelRenderer>();
		var gear = Child( pawn, "Gear" );
		var drill = gear.AddComponent<DrillGear>();
		drill.ViewmodelRenderer = gear.AddComponent<SkinnedModelRenderer>();
		drill.BlockImpact = drill.FleshImpact = Prefab( "prefabs/explosion.prefab" );
		drill.HitSound = Sound( "sounds/bnb/drill_hit.sound" );
		drill.ChargeWarning = Sound( "sounds/bnb/drill_warning.sound" );
		drill.ChargeEmpty = Sound( "sounds/bnb/drill_empty.sound" );
		gear.AddComponent<TextRenderer>();
		gear.AddComponent<BlockGear>();
		// The drill is deployed before the pawn is network-spawned with local ownership. The
		// client object created next refers to that pawn.
		player.Deploy( drill );
		pawn.NetworkSpawn( Connection.Local );

		var client = Child( scene, "Client" );
		client.AddComponent<Client>().Pawn = pawn;
		client.NetworkSpawn( Connection.Local );
		Child( scene, "State" ).AddComponent<BNB.State>();
		Child( scene, "Screen" ).AddComponent<BnbScreen>();

		// A target dummy placed beside the wall, strafing across the pawn's view at y 200.
		var facing = Rotation.LookAt( new Vector3( -1, 0, 0 ) );
		// The dummy is cloned at (150, 200, 0) facing -x. Its starting position and rotation are
		// then recorded from where it was placed.
		var dummy = Prefab( "prefabs/bnb/targetpractice.prefab" ).Clone( new Vector3( 150, 200, 0 ), facing ).Components.Get<TargetPracticeMan>();
		dummy.StartingPosition = dummy.WorldPosition;
		dummy.StartingRotation = facing;
	}
}

/// <summary>The screen panel the editor scene would hold: the loadout selectors and the lobby browser.</summary>
public sealed class BnbScreen : PanelComponent
{
	protected override void OnStart()
	{
		// The screen adds one LoadoutSelector for every LoadoutSlot except None, in enum order,
		// and the lobby browser after them.
		foreach ( var slot in Enum.GetValues<LoadoutSlot>().Where( x => x != LoadoutSlot.None ) )
			Panel.AddChild( new LoadoutSelector { Slot = slot } );
		Panel.AddChild( new LobbyBrowser() );
	}
}
