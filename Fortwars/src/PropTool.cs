namespace Fortwars;

/// <summary>
/// The prop tool of the propgun prefabs: attack1 places PropPrefab where the owner aims, while
/// the owner's count is under the limit the HUD's prop bar shows.
/// </summary>
public sealed class PropTool : Item
{
	[Property] public GameObject PropPrefab { get; set; }
	[Property] public float Range { get; set; } = 500f;

	protected override void OnUpdate()
	{
		if ( IsProxy || !Input.Pressed( "attack1" ) ) return;
		Place();
	}

	private void Place()
	{
		var owner = Owner;
		var game = GameSystem.GetGameSystem();
		if ( !owner.IsValid() || !game.IsValid() || !PropPrefab.IsValid() ) return;

		// The same limit and count as the HUD: per player in Deathmatch and Sandbox, the custom
		// limit with the team count in Zombie Survival, the team limit otherwise.
		var mode = GameSystem.GetGamemode();
		var team = owner.TeamComponent?.Team ?? Team.None;
		var perPlayer = mode is Deathmatch || mode is SandboxGamemode;
		var limit = perPlayer || mode is ZombieSurvival ? game.CustomPropLimit : game.TeamPropLimit;
		var count = perPlayer ? game.GetPlayerPropCount( owner.Owner ) : game.GetTeamPropCount( team );
		if ( count >= limit ) return;

		var eye = owner.Eye.WorldPosition;
		var forward = owner.EyeAngles.Forward;
		var tr = Scene.Trace.Ray( eye, eye + forward * Range )
			.IgnoreGameObjectHierarchy( owner.GameObject )
			.WithoutTags( "player" )
			.Run();
		if ( !tr.Hit ) return;

		var prop = PropPrefab.Clone( new Transform( tr.HitPosition, Rotation.LookAt( forward.WithZ( 0f ) ) ) );
		prop.Tags.Add( "fwprop" );
		if ( prop.Components.TryGet<FortwarsProp>( out var fwProp ) )
		{
			fwProp.SetOwningTeam( team );
			fwProp.SetOwningPlayer( owner );
		}
		// No network owner, so the host keeps built props frozen (FortwarsProp).
		prop.NetworkSpawn( null );
	}
}
