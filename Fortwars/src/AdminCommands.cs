namespace Fortwars;

/// <summary>
/// The console commands behind the AdminMenu buttons. Each body runs only through TryCheat, so a
/// connection that may not cheat is refused with a warning and nothing changes.
/// </summary>
public static class AdminCommands
{
	[ConCmd( "gm_reset_players" )]
	public static void ResetPlayers() => Connection.Local.TryCheat( () => GameSystem.Instance?.ResetPlayers() );

	[ConCmd( "gm_reset_ball" )]
	public static void ResetBall() => Connection.Local.TryCheat( () => GameSystem.Instance?.RespawnBall( true ) );

	[ConCmd( "gm_reset_game" )]
	public static void ResetGame() => Connection.Local.TryCheat( () =>
	{
		if ( GameSystem.Instance is { } game ) game.State = GameSystem.GameState.Waiting;
	} );

	/// <summary>
	/// Expires the countdown, so the round state or the mode's phase moves on at the next update.
	/// </summary>
	[ConCmd( "gm_stage_advance" )]
	public static void StageAdvance() => Connection.Local.TryCheat( () =>
	{
		if ( GameSystem.Instance is { } game ) game.NextState = 0;
	} );

	[ConCmd( "prop_remove_all" )]
	public static void RemoveAllProps() => Connection.Local.TryCheat( () =>
	{
		foreach ( var prop in Game.ActiveScene.GetAll<FortwarsProp>().Where( x => x.Tags.Has( "fwprop" ) ).ToList() )
			prop.DestroyProp();
	} );

	[ConCmd( "give_propgun" )]
	public static void GivePropgun() => Connection.Local.TryCheat( () => Give( "propgun" ) );

	[ConCmd( "give_physgun" )]
	public static void GivePhysgun() => Connection.Local.TryCheat( () => Give( "physgun" ) );

	private static void Give( string weapon ) =>
		PlayerController.Local?.Inventory?.AddItem( ResourceLibrary.GetAll<WeaponData>().FirstOrDefault( x => x.ResourceName == weapon ) );

	[ConCmd( "god" )]
	public static void God() => Connection.Local.TryCheat( () =>
	{
		var player = PlayerController.Local;
		if ( !player.IsValid() ) return;

		var god = player.Components.Get<PlayerGod>( true );
		if ( god.IsValid() ) god.Destroy();
		else player.AddComponent<PlayerGod>();
	} );

	[ConCmd( "noclip" )]
	public static void Noclip() => Connection.Local.TryCheat( () =>
	{
		if ( PlayerController.Local is { } player && player.IsValid() ) player.Noclip = !player.Noclip;
	} );
}
