/*
 * Supplies the HUD's state and helpers. BuildHash folds the displayed values into one number, and
 * the panel rebuilds only when that number changes. The glyph textures and ShowScoreboard feed the
 * render tree, and TeamColor maps teams to the colours used by the slot numbers and bars. _team is
 * written during rendering and read back here to count team props, and each PlayerDamage event
 * flashes a damage class on the panel.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.UI;
using System;
using System.Linq;
using System.Text.Json;

namespace Fortwars
{
	public partial class HUD : PanelComponent, Sandbox.Events.IGameEventHandler<PlayerDamage>
	{
		[Description( "the hash determines if the system should be rebuilt. If it changes, it will be rebuilt" )]
		protected override int BuildHash()
		{
			// Partial hashes are added together; the addition wraps on overflow, since C#
			// arithmetic is unchecked by default.
			var b = 0;
			b = b + HashCode.Combine( PlayerController.Local?.Inventory?.CurrentItem, PlayerController.Local?.Inventory?.Items?.Count(), PlayerController.Local?.HealthComponent?.Health, PlayerController.Local?.TeamComponent?.Team, GameSystem.GetGameSystem()?.GetTime(), ShowScoreboard, SpawnPointButton, PlayerController.Local?.RespawnPoint?.IsValid() );
			b = b + HashCode.Combine( PlayerController.Local?.AbilityBar );
			var game = Scene.GetComponentInChildren<GameSystem>();
			var item = PlayerController.Local?.Inventory?.CurrentItem;
			// Ammo is hashed only for the current item, and only when it has an Item component
			// that uses ammo, so another slot's ammo changing does not by itself cause a rebuild.
			if (item.IsValid() && item.Components.TryGet(out Item i) == true)
			{
				if (i.UsesAmmo == true)
				{
					b = b + HashCode.Combine( i.Ammo );
				}
			}
			// The game state and prop count are hashed only when a GameSystem is found under the
			// scene. The count repeats the render's per-player or per-team choice, using the team
			// cached in _team by the last build.
			if (game.IsValid())
			{
				b = b + HashCode.Combine( game.State, game.TeamPropLimit );
				var amount = GameSystem.GetGamemode() is Deathmatch || GameSystem.GetGamemode() is SandboxGamemode ? game.GetPlayerPropCount(Connection.Local) : game.GetTeamPropCount(_team);
				b = b + HashCode.Combine( amount );
			}
			return b;
		}
		/// <summary>
		/// Glyph textures are looked up once, by input action name, when the component is created;
		/// SpawnPointButton also enters the hash.
		/// </summary>
		private Texture SpawnPointButton = Input.GetGlyph("SetSpawnPoint", InputGlyphSize.Small, true);
		private Texture MenuButton = Input.GetGlyph("FWmenu", InputGlyphSize.Small, true);
		private Texture ScoreboardButton = Input.GetGlyph("Score", InputGlyphSize.Small, true);
		private Texture FlashlightButton = Input.GetGlyph("Flashlight", InputGlyphSize.Small, true);
		private Texture AttackButton = Input.GetGlyph("attack1", InputGlyphSize.Small, true);
		private Texture ADSButton = Input.GetGlyph("attack2", InputGlyphSize.Small, true);
		private Texture ChatButton = Input.GetGlyph("chat", InputGlyphSize.Small, true);
		private Texture AbilityButton = Input.GetGlyph("ActivateAbility", InputGlyphSize.Small, true);

		/// <summary>
		/// Polled on each access, so BuildHash and the render both see the key's current state.
		/// </summary>
		public bool ShowScoreboard => Input.Down("score");
		Team _team;
		public DamageDisplay damageDisplay;
		/// <summary>
		/// Adds the damage class to the panel for one second on each damage event.
		/// </summary>
		void Sandbox.Events.IGameEventHandler<PlayerDamage>.OnGameEvent(PlayerDamage eventArgs)
		{
			Panel.FlashClass("damage", 1f);
		}
		/// <summary>
		/// Hex strings convert to Color; any team value not listed falls through to white.
		/// </summary>
		public static Color TeamColor(Team team)
		{
			switch (team)
			{
				case Team.Red:
					{
						return "#EB5353";
					}
				case Team.Blue:
					{
						return "#187498";
					}
				case Team.Green:
					{
						return "#36AE7C";
					}
				case Team.Yellow:
					{
						return "#F9D923";
					}
				case Team.None:
					{
						return "#9D00FF";
					}
				default:
					return Color.White;
			}
		}
		/// <summary>
		/// With no local player or team component this falls back to Team.None's colour, not to
		/// white.
		/// </summary>
		public static Color TeamColor()
		{
			return TeamColor(PlayerController.Local?.TeamComponent?.Team ?? Team.None);
		}
		/// <summary>
		/// Reads GameSystem.Instance itself and returns "NA" when it is not valid.
		/// </summary>
		public string GetStateText(GameSystem.GameState gameState)
		{
			var game = GameSystem.Instance;
			if (game.IsValid() == false)
			{
				return "NA";
			}
			return game.GetStateText();

		}
		protected override void OnFixedUpdate()
		{
		}
	}
}
