/*
 * Builds the local player's HUD on every render. It first checks that the local player, the game
 * system and the inventory are valid, then picks the prop limit and prop count for the current
 * gamemode. It then adds, in order, the weapon slots, the spawn and objective tips for the current
 * mode and phase, the prop and energy bars, the health bar, the control hints, the round timer,
 * the scoreboard and the damage display. Along the way it writes _team, which BuildHash later
 * reads to count team props, and it binds damageDisplay through a reference capture. The integer
 * given to each builder call is a sequence number that must stay fixed for its call site so the
 * renderer can diff one build against the next.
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
		protected override void BuildRenderTree( RenderTreeBuilder __builder )
		{
			__builder.AddLocation( "UI/HUD/HUD.razor", 9, 0 );
			__builder.OpenElement( 0, "root" );
			// Both singletons are read fresh on every build; if either is missing the method
			// returns here and nothing is added beyond the root element.
			var player = PlayerController.Local;
			var game = GameSystem.Instance;
			if ( player.IsValid() == false || game.IsValid() == false )
				return;

			// Cached for BuildHash, which uses this team to count team props, so its prop count
			// reflects the team seen at the last build.
			_team = player.TeamComponent.Team;

			// With no valid inventory the rest of the HUD, health bar and timer included, is
			// skipped.
			if ( player.Inventory.IsValid() == false )
			{
				return;
			}
			// Deathmatch, SandboxGamemode and ZombieSurvival measure against CustomPropLimit;
			// every other gamemode uses TeamPropLimit.
			var limit = GameSystem.GetGamemode() is Deathmatch || GameSystem.GetGamemode() is SandboxGamemode || GameSystem.GetGamemode() is ZombieSurvival ? game.CustomPropLimit : game.TeamPropLimit;
			// The count is per connection in Deathmatch and SandboxGamemode and per team in every
			// other mode, ZombieSurvival included, so there a team count is shown against the
			// custom limit. BuildHash repeats this same choice so the bar rebuilds when the count
			// moves.
			var amount = GameSystem.GetGamemode() is Deathmatch || GameSystem.GetGamemode() is SandboxGamemode ? game.GetPlayerPropCount(Connection.Local) : game.GetTeamPropCount(player.TeamComponent.Team);

			__builder.AddLocation( "UI/HUD/HUD.razor", 27, 1 );
// Added in every gamemode; nothing in this method gates it by mode.
__builder.OpenElement<DeathmatchPanel>( 1, null );
__builder.CloseElement();

			// The slot container is emitted only when there is at least one slot entry.
			if ( player.Inventory.ItemsData.Count() > 0 )
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 31, 2 );
__builder.OpenElement(2, "div");
__builder.AddAttribute(3, "class", "items");

				for ( int i = 0; i < player.Inventory.ItemsData.Count(); i++ )
				{
					// Copied so each iteration works on its own index value.
					var ii = i;
					if ( player.Inventory.ItemsData.Count() > ii )
					{
						// ItemsData and Items are read by the same index, so both must list slots
						// in the same order and Items must be at least as long as ItemsData. A
						// slot with null data or an invalid item object is skipped and leaves no
						// placeholder element.
						var slotData = player.Inventory.ItemsData.ElementAt( ii );
						var item = player.Inventory.Items.ElementAt( ii );
						
						if ( slotData != null && item.IsValid() )
						{
							var weapon = item.Components.Get<Item>( true );
							__builder.AddLocation( "UI/HUD/HUD.razor", 47, 4 );
__builder.OpenElement(4, "div");
// A slot is marked active only when its index equals the inventory's Index and a valid current
// item exists, so nothing is highlighted while empty-handed.
__builder.AddAttribute(5, "class", "item " + (ii == player.Inventory.Index && player.Inventory.CurrentItem.IsValid() ? "active" : ""));
__builder.AddLocation( "UI/HUD/HUD.razor", 48, 5 );
__builder.OpenElement(6, "div");
__builder.AddAttribute(7, "class", "slot-number");
__builder.AddAttribute(8, $"style", $"background-color: {TeamColor().Hex}; background: linear-gradient(90deg, rgba(0, 0, 0, 0.7) 0%, {TeamColor().Hex} 60%);");
// Slot labels are one-based: index 0 is shown as 1.
__builder.AddContent(9, ii + 1);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 48, 173 );
__builder.AddMarkupContent(10, "\r\n\t\t\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 49, 5 );
__builder.OpenElement(11, "div");
__builder.AddAttribute(12, "class", "slot-text");
__builder.AddContent(13, slotData.Name );
__builder.CloseElement();

							// The ammo readout appears only for a valid Item component with
							// UsesAmmo set, shown as current over maximum, for example 12 / 30.
							if ( weapon.IsValid() && weapon.UsesAmmo )
							{
								__builder.AddLocation( "UI/HUD/HUD.razor", 53, 6 );
__builder.OpenElement(14, "div");
__builder.AddAttribute(15, "class", "slot-ammo");
__builder.AddContent(16, weapon?.Ammo );
__builder.AddContent(17, " / " );
__builder.AddContent(18, weapon?.MaxAmmo );
__builder.CloseElement();
							}
__builder.CloseElement();
						}
					}
				}
__builder.CloseElement();
			}

			var color = TeamColor();
			
			// The team progress widget appears only in FortwarsMode and TDM.
			if ( GameSystem.GetGamemode() is FortwarsMode || GameSystem.GetGamemode() is TDM)
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 68, 2 );
__builder.AddMarkupContent(19, "<div style=\"position: absolute; height: 100%; width: 800px; top: 12px;\"><teamprogress></teamprogress></div>");
			}
			
			
			
			// In the build phase the set-spawn tip slides to -500px once the player has a valid
			// respawn point, so it shows only until a spawn is placed; the 0.4s transition
			// animates the move.
			if ( FortwarsMode.IsBuilding || TDM.IsBuilding)
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 75, 2 );
__builder.OpenElement(20, "div");
__builder.AddAttribute(21, "class", "spawntip1");
__builder.AddAttribute(22, $"style", $"left: {(player.RespawnPoint.IsValid() ? "-500px" : "12px")}; transition: all 0.4s;");
__builder.AddLocation( "UI/HUD/HUD.razor", 76, 3 );
__builder.OpenElement(23, "img");
__builder.AddAttribute(24, "class", "tip-button");
__builder.AddAttribute(25, "src", SpawnPointButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 76, 68 );
__builder.AddMarkupContent(26, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 77, 3 );
__builder.AddMarkupContent(27, "<div class=\"tip-text\" style=\"bottom: 5px;\">SET SPAWN</div>");
__builder.CloseElement();
			}
			// The fighting-phase tip uses the opposite test: it slides in only while a respawn
			// point exists, offering to reset it.
			if ( FortwarsMode.IsFighting || TDM.IsFighting)
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 83, 2 );
__builder.OpenElement(28, "div");
__builder.AddAttribute(29, "class", "spawntip1");
__builder.AddAttribute(30, $"style", $"left: {(!player.RespawnPoint.IsValid() ? "-500px" : "12px")}; transition: all 0.4s;");
__builder.AddLocation( "UI/HUD/HUD.razor", 84, 3 );
__builder.OpenElement(31, "img");
__builder.AddAttribute(32, "class", "tip-button");
__builder.AddAttribute(33, "src", SpawnPointButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 84, 68 );
__builder.AddMarkupContent(34, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 85, 3 );
__builder.AddMarkupContent(35, "<div class=\"tip-text\" style=\"bottom: 5px;\">RESET SPAWN</div>");
__builder.CloseElement();
			}
			// The change-class hint is hidden in GunGame, as are the prop and energy blocks
			// further down.
			if ( GameSystem.GetGamemode() is not GunGame )
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 91, 1 );
__builder.OpenElement(36, "div");
__builder.AddAttribute(37, "class", "spawntip2");
__builder.AddLocation( "UI/HUD/HUD.razor", 92, 2 );
__builder.OpenElement(38, "img");
__builder.AddAttribute(39, "class", "tip-button");
__builder.AddAttribute(40, "src", MenuButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 92, 61 );
__builder.AddMarkupContent(41, "\r\n\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 93, 2 );
__builder.AddMarkupContent(42, "<div class=\"tip-text\">CHANGE CLASS</div>");
__builder.CloseElement();
			}
			
			
			
			__builder.AddLocation( "UI/HUD/HUD.razor", 97, 1 );
__builder.OpenElement(43, "div");
__builder.AddAttribute(44, "class", "balltip");
// The ball tip is visible only in FortwarsMode's building or fighting phases; otherwise it sits at
// top -24px with zero opacity, and TDM's phases do not affect it.
__builder.AddAttribute(45, $"style", $"{(FortwarsMode.IsFighting || FortwarsMode.IsBuilding ? "left: 12px; top: 12px; opacity: 1;" : "top: -24px; opacity: 0;")} transition: all 0.4s;");
			
			// Fighting and building each put their own text in the same container; if neither flag
			// is set the container stays empty.
			if ( FortwarsMode.IsFighting )
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 100, 3 );
__builder.AddMarkupContent(46, "<div class=\"tip-text\">HOLD THE </div>\r\n\t\t\t<div class=\"image\" style=\"background-image: url(\\UI\\Images\\ballv1.png);\"></div>\r\n\t\t\t");
				__builder.AddLocation( "UI/HUD/HUD.razor", 102, 3 );
__builder.AddMarkupContent(47, "<div class=\"tip-text\"> TO WIN</div>");
			}
			if (FortwarsMode.IsBuilding )
			{
				__builder.AddLocation( "UI/HUD/HUD.razor", 106, 3 );
__builder.AddMarkupContent(48, "<div class=\"tip-text\">BUILD YOUR FORTRESS </div>\r\n\t\t\t<div class=\"image\" style=\"background-image: url(\\UI\\Images\\ballv1.png);\"></div>");
			}
__builder.CloseElement();
			
			
			if ( GameSystem.GetGamemode() is not GunGame )
			{
				// The prop limit and energy blocks share the health and propbar classes and differ
				// only in their fill width, label and number.
				__builder.AddLocation( "UI/HUD/HUD.razor", 112, 2 );
__builder.OpenElement(49, "div");
__builder.AddAttribute(50, "class", "proplimit");
__builder.AddLocation( "UI/HUD/HUD.razor", 113, 3 );
__builder.OpenElement(51, "div");
__builder.AddAttribute(52, "class", "health");
__builder.AddLocation( "UI/HUD/HUD.razor", 114, 4 );
__builder.OpenElement(53, "div");
__builder.AddAttribute(54, "class", "propbar");
__builder.AddAttribute(55, $"style", true);
__builder.AddLocation( "UI/HUD/HUD.razor", 115, 5 );
__builder.OpenElement(56, "div");
__builder.AddAttribute(57, "class", "propbar-fill");
// The fill width is amount as a percentage of limit, clamped to 0 through 100: 45 props of 150
// gives 30%, while 180 of 150 gives 120 and is clamped to 100%.
__builder.AddAttribute(58, $"style", $"background-color: {TeamColor().Hex}; background: linear-gradient(90deg, rgba(0,0,0,0.7343312324929971) 0%, {TeamColor().Hex} 60%); width: {Math.Clamp(amount * 100 / limit, 0, 100)}%;");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 116, 11 );
__builder.AddMarkupContent(59, "\r\n\t\t\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 117, 5 );
__builder.AddMarkupContent(60, "<label> ☐ Prop Limit </label>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 118, 10 );
__builder.AddMarkupContent(61, "\r\n\t\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 119, 4 );
__builder.OpenElement(62, "div");
__builder.AddAttribute(63, "class", "number");
__builder.AddLocation( "UI/HUD/HUD.razor", 120, 5 );
__builder.OpenElement(64, "div");
__builder.AddContent(65, amount );
__builder.AddContent(66, " / " );
// The numeric readout is not clamped, so it can show a count above the limit.
__builder.AddContent(67, limit );
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 125, 2 );
__builder.OpenElement(68, "div");
__builder.AddAttribute(69, "class", "ability");
__builder.AddLocation( "UI/HUD/HUD.razor", 126, 3 );
__builder.OpenElement(70, "div");
__builder.AddAttribute(71, "class", "health");
__builder.AddLocation( "UI/HUD/HUD.razor", 127, 4 );
__builder.OpenElement(72, "div");
__builder.AddAttribute(73, "class", "propbar");
__builder.AddAttribute(74, $"style", true);
__builder.AddLocation( "UI/HUD/HUD.razor", 128, 5 );
__builder.OpenElement(75, "div");
__builder.AddAttribute(76, "class", "propbar-fill");
// AbilityBar is clamped only for the bar width; the number below casts it to int, which truncates
// 57.9 to 57.
__builder.AddAttribute(77, $"style", $"background-color: {TeamColor().Hex}; background: linear-gradient(90deg, rgba(0,0,0,0.7343312324929971) 0%, {TeamColor().Hex} 60%); width: {MathX.Clamp(player.AbilityBar, 0, 100)}%;");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 129, 11 );
__builder.AddMarkupContent(78, "\r\n\t\t\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 130, 5 );
__builder.AddMarkupContent(79, "<label> Energy </label>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 131, 10 );
__builder.AddMarkupContent(80, "\r\n\t\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 132, 4 );
__builder.OpenElement(81, "div");
__builder.AddAttribute(82, "class", "number");
__builder.AddLocation( "UI/HUD/HUD.razor", 133, 5 );
__builder.OpenElement(83, "div");
__builder.AddContent(84, (int)player.AbilityBar );
__builder.AddContent(85, " %" );
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();
			}
			
			
			// The health block is emitted in every gamemode, unlike the prop and energy blocks.
			__builder.AddLocation( "UI/HUD/HUD.razor", 139, 1 );
__builder.OpenElement(86, "div");
__builder.AddAttribute(87, "class", "healthholder");
__builder.AddLocation( "UI/HUD/HUD.razor", 140, 2 );
__builder.OpenElement(88, "div");
__builder.AddAttribute(89, "class", "health");
__builder.AddLocation( "UI/HUD/HUD.razor", 141, 3 );
__builder.OpenElement(90, "div");
__builder.AddAttribute(91, "class", "healthbar");
__builder.AddAttribute(92, $"style", true);
__builder.AddLocation( "UI/HUD/HUD.razor", 142, 4 );
__builder.OpenElement(93, "div");
__builder.AddAttribute(94, "class", "healthbar-fill");
// The width is Health as a percentage of MaxHealth with no clamp: 75 of 150 gives 50%. The
// null-conditional reads leave the value empty when there is no health component.
__builder.AddAttribute(95, $"style", $" width: {player.HealthComponent?.Health * 100 / player.HealthComponent?.MaxHealth}%;");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 143, 10 );
__builder.AddMarkupContent(96, "\r\n\t\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 144, 4 );
__builder.AddMarkupContent(97, "<team>  Health ♡ </team>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 145, 9 );
__builder.AddMarkupContent(98, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 146, 3 );
__builder.OpenElement(99, "div");
__builder.AddAttribute(100, "class", "number");
__builder.AddLocation( "UI/HUD/HUD.razor", 147, 4 );
__builder.OpenElement(101, "div");
// Only the raw health value is shown, without its maximum.
__builder.AddContent(102, player.HealthComponent?.Health );
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 150, 7 );
__builder.AddMarkupContent(103, "\r\n\r\n\t");
			
			
			
			
			
			__builder.AddLocation( "UI/HUD/HUD.razor", 152, 1 );
__builder.OpenElement(104, "div");
__builder.AddAttribute(105, "class", "main-tips-holder");
			
			{
				// These control hints are emitted in every gamemode and phase; the ability and
				// scoreboard glyphs use the wide image class.
				__builder.AddLocation( "UI/HUD/HUD.razor", 154, 2 );
__builder.OpenElement(106, "div");
__builder.AddAttribute(107, "class", "tip-item");
__builder.AddLocation( "UI/HUD/HUD.razor", 155, 3 );
__builder.OpenElement(108, "img");
__builder.AddAttribute(109, "class", "tip-button");
__builder.AddAttribute(110, "src", AttackButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 155, 64 );
__builder.AddMarkupContent(111, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 156, 3 );
__builder.AddMarkupContent(112, "<div class=\"tip-text\">Attack</div>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 157, 8 );
__builder.AddMarkupContent(113, "\r\n\t\t\r\n\t\t");
				
				__builder.AddLocation( "UI/HUD/HUD.razor", 159, 2 );
__builder.OpenElement(114, "div");
__builder.AddAttribute(115, "class", "tip-item");
__builder.AddLocation( "UI/HUD/HUD.razor", 160, 3 );
__builder.OpenElement(116, "img");
__builder.AddAttribute(117, "class", "tip-button");
__builder.AddAttribute(118, "src", ADSButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 160, 61 );
__builder.AddMarkupContent(119, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 161, 3 );
__builder.AddMarkupContent(120, "<div class=\"tip-text\">ADS</div>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 162, 8 );
__builder.AddMarkupContent(121, "\r\n\r\n\t\t");
				
				__builder.AddLocation( "UI/HUD/HUD.razor", 164, 2 );
__builder.OpenElement(122, "div");
__builder.AddAttribute(123, "class", "tip-item");
__builder.AddLocation( "UI/HUD/HUD.razor", 165, 3 );
__builder.OpenElement(124, "img");
__builder.AddAttribute(125, "class", "tip-button-wide");
__builder.AddAttribute(126, "src", AbilityButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 165, 70 );
__builder.AddMarkupContent(127, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 166, 3 );
__builder.AddMarkupContent(128, "<div class=\"tip-text\">Special</div>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 167, 8 );
__builder.AddMarkupContent(129, "\r\n\t\t\r\n\t\t");
				
				__builder.AddLocation( "UI/HUD/HUD.razor", 169, 2 );
__builder.OpenElement(130, "div");
__builder.AddAttribute(131, "class", "tip-item");
__builder.AddLocation( "UI/HUD/HUD.razor", 170, 3 );
__builder.OpenElement(132, "img");
__builder.AddAttribute(133, "class", "tip-button");
__builder.AddAttribute(134, "src", FlashlightButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 170, 68 );
__builder.AddMarkupContent(135, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 171, 3 );
__builder.AddMarkupContent(136, "<div class=\"tip-text\">Flashlight</div>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 172, 8 );
__builder.AddMarkupContent(137, "\r\n\t\t\r\n\t\t");
				
				__builder.AddLocation( "UI/HUD/HUD.razor", 174, 2 );
__builder.OpenElement(138, "div");
__builder.AddAttribute(139, "class", "tip-item");
__builder.AddLocation( "UI/HUD/HUD.razor", 175, 3 );
__builder.OpenElement(140, "img");
__builder.AddAttribute(141, "class", "tip-button-wide");
__builder.AddAttribute(142, "src", ScoreboardButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 175, 73 );
__builder.AddMarkupContent(143, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 176, 3 );
__builder.AddMarkupContent(144, "<div class=\"tip-text\">Scoreboard</div>");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 177, 8 );
__builder.AddMarkupContent(145, "\r\n\r\n\t\t");
				
				__builder.AddLocation( "UI/HUD/HUD.razor", 179, 2 );
__builder.OpenElement(146, "div");
__builder.AddAttribute(147, "class", "tip-item");
__builder.AddLocation( "UI/HUD/HUD.razor", 180, 3 );
__builder.OpenElement(148, "img");
__builder.AddAttribute(149, "class", "tip-button");
__builder.AddAttribute(150, "src", ChatButton.ResourcePath);
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 180, 62 );
__builder.AddMarkupContent(151, "\r\n\t\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 181, 3 );
__builder.AddMarkupContent(152, "<div class=\"tip-text\"> Chat</div>");
__builder.CloseElement();
			}
__builder.CloseElement();
			
			
			
			__builder.AddLocation( "UI/HUD/HUD.razor", 184, 7 );
__builder.AddMarkupContent(153, "\r\n\r\n\t");
			
			
			__builder.AddLocation( "UI/HUD/HUD.razor", 186, 1 );
__builder.OpenElement(154, "div");
__builder.AddAttribute(155, "class", "timer");
__builder.AddLocation( "UI/HUD/HUD.razor", 187, 2 );
__builder.OpenElement(156, "div");
__builder.AddAttribute(157, "class", "status");
// The status text comes from GetStateText, which returns "NA" when there is no valid game system.
__builder.AddContent(158, GetStateText(game.State) );
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 187, 51 );
__builder.AddMarkupContent(159, "\r\n\t\t");
__builder.AddLocation( "UI/HUD/HUD.razor", 188, 2 );
__builder.OpenElement(160, "div");
__builder.AddAttribute(161, "class", "time");
// The time is read through GetGameSystem rather than Instance. The same call feeds BuildHash, so
// the panel rebuilds whenever the displayed time changes.
__builder.AddContent(162, GameSystem.GetGameSystem()?.GetTime() );
__builder.CloseElement();
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 189, 7 );
__builder.AddMarkupContent(163, "\r\n\r\n\t");
			
			

			__builder.AddLocation( "UI/HUD/HUD.razor", 191, 1 );
__builder.OpenElement(164, "scoreboard");
// The scoreboard element is always in the tree. ShowScoreboard, read live from input, only toggles
// its opacity, and because ShowScoreboard is part of BuildHash, pressing or releasing the key
// triggers a rebuild.
__builder.AddAttribute(165, $"style", $"opacity: {(ShowScoreboard ? "1" : "0")}; pointer-events: {(ShowScoreboard ? "none" : "none")};");
__builder.CloseElement();
__builder.AddLocation( "UI/HUD/HUD.razor", 191, 116 );
__builder.AddMarkupContent(166, "\r\n\r\n\t");


			__builder.AddLocation( "UI/HUD/HUD.razor", 193, 1 );
__builder.OpenElement<DamageDisplay>( 167, null );
// The capture stores the created DamageDisplay in the damageDisplay field, so that field keeps its
// default until a build reaches this point.
__builder.AddReferenceCapture<DamageDisplay>( 168, damageDisplay, value => damageDisplay = value );
__builder.CloseElement();

			__builder.CloseElement();
		}
	}
}
