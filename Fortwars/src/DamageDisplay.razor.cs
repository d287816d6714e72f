/*
 * Shows floating damage numbers around the panel center. ShowDamage adds an entry at a random
 * offset, and Tick drops entries older than their duration. BuildRenderTree draws the remaining
 * entries, oldest first, fading each one out; BuildHash mixes in the current time so the fade
 * keeps redrawing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Sandbox;
using Sandbox.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fortwars;

[StyleSheet]
public class DamageDisplay : Panel
{
	private class DamageNumber
	{
		public int Damage { get; set; }
		public bool IsHeadshot { get; set; }
		public float SpawnTime { get; set; }
		/// <summary>
		/// Lifetime in seconds: Tick culls the entry when TimeSinceSpawn reaches it, and the fade
		/// divides by it.
		/// </summary>
		public float Duration { get; set; } = 1.5f;
		public float XOffset { get; set; }
		public float YOffset { get; set; }
		public float TimeSinceSpawn => Time.Now - SpawnTime;
	}

	private List<DamageNumber> activeDamageNumbers = new List<DamageNumber>();

	protected override void BuildRenderTree( RenderTreeBuilder builder )
	{
		builder.OpenElement( 0, "root", null );
		foreach ( var number in activeDamageNumbers.OrderBy( x => x.SpawnTime ) )
		{
			// At 0.75 s into a 1.5 s life, progress is 0.5 and opacity is 0.5.
			float progress = number.TimeSinceSpawn / number.Duration;
			float opacity = 1f - progress;
			builder.OpenElement( 1, "div", null );
			builder.AddAttribute( 2, "class", "damage-number " + (number.IsHeadshot ? "headshot" : "") );
			builder.AddAttribute( 3, "style", "left: calc(50% + " + number.XOffset.ToString() + "px); top: calc(50% + " + number.YOffset.ToString() + "px); opacity:" + opacity.ToString() + ";" );
			builder.AddContent( 4, number.Damage );
			builder.CloseElement();
		}
		builder.CloseElement();
	}

	public void ShowDamage( int damage, Vector3 worldPosition, bool isHeadshot = false )
	{
		// Pick an X offset, and adjust Y based on type:
		float xOffset;

		float yOffset;

		int attempts = 0;

		// A snapshot of existing offsets, used to reject a new spot within 10 px of one on both
		// axes.
		var existingOffsets = activeDamageNumbers.Select( x => (x.XOffset, x.YOffset) ).ToHashSet();

		// Try to pick unique X/Y pairs
		do
		{
			int choice = Game.Random.Int( 0, 2 );
			switch ( choice )
			{
				case 0: // left side
					xOffset = Game.Random.Float( -80, -30 );
					break;
				case 1: // right side
					xOffset = Game.Random.Float( 30, 80 );
					break;
				default: // Front center
					xOffset = Game.Random.Float( -20, 20 );
					break;
			}

			// Center placements stack upward by 30 px per active number, so three active numbers
			// put the new one at -90 px. Side placements get a small random vertical jitter
			// instead.
			yOffset = choice == 2 ? -(activeDamageNumbers.Count * 30) : Game.Random.Float( -20, 20 );
			// Increment attempts
			attempts++;
		}
		// The loop stops at the first spot clear of every existing offset, or after 10 tries,
		// keeping the last pick even if it overlaps.
		while ( existingOffsets
			.Any( o => Math.Abs( o.XOffset - xOffset) < 10 && Math.Abs( o.YOffset - yOffset) < 10 ) && attempts < 10 );

		activeDamageNumbers.Add( new DamageNumber
		{
			Damage = damage,
			IsHeadshot = isHeadshot,
			SpawnTime = Time.Now,
			XOffset = xOffset,
			YOffset = yOffset
		} );
	}

	public override void Tick()
	{
		base.Tick();
		// Cull old numbers
		activeDamageNumbers.RemoveAll( x => x.TimeSinceSpawn >= x.Duration );
	}

	/// <summary>
	/// Because Razor will re-run <see cref="BuildRenderTree"/> if
	/// this value changes, we have to embed something time-based 
	/// so that <see cref="DamageNumber"/> fade out.
	/// </summary>
	protected override int BuildHash() => System.HashCode.Combine( activeDamageNumbers.Count, Time.Now );
}
