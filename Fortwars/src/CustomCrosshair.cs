/*
 * Holds crosshair look settings, with CFileName and Csize synced over the network, and updates
 * position, line gap and a short hit-marker flag each fixed tick. HitMarker raises the flag and
 * zeroes the RealTimeSince timer, and OnFixedUpdate clears the flag after 0.2 seconds. Both steps
 * call StateHasChanged so the panel redraws. The dynamic options overwrite LinesOffset, PositionX
 * and PositionY every tick, so inspector values for them only hold while the matching option is
 * off.
 */
using System;
using System.Runtime.CompilerServices;
using Sandbox;
using Sandbox.Rendering;
using Sandbox.UI;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Fortwars;

public partial class CustomCrosshair : PanelComponent
{
	[Sync][Property][TextArea]
	public string CFileName { get; set; }

	[Sync][Property][Range(5, 1000)][Step(5)]
	public int Csize { get; set; } = 100;

	[Property][Group("Position")] public bool IsPercentage { get; set; } = true;
	[Property][Range(0, 100)][Step(.001f)][Group("Position")] public float PositionX { get; set; } = 50;
	[Property][Range(0, 100)][Step(.001f)][Group("Position")] public float PositionY { get; set; } = 50;

	public Vector2 Position => new Vector2( PositionX, PositionY );

	public Vector2 DotPosition => new Vector2( PositionX, PositionY );

	[Property][Group("Lines")] public bool ShowLines { get; set; } = true;
	[Property][Range(0f, 1f)][Step(.001f)][Group("Lines")] public float LineOpacity { get; set; } = 1f;
	[Property][Range(0, 100)][Step(1)][Group("Lines")] public int LineLength { get; set; } = 20;
	[Property][Range(0, 10)][Step(.1f)][Group("Lines")] public float LineThickness { get; set; } = 1.5f;
	[Property][Range(0, 100)][Step(.1f)][Group("Lines")] public float LinesOffset { get; set; } = 20f;
	[Property] public Color Color { get; set; } = Color.FromRgb( 0x2eff00 );
	[Property] public Color BorderColor { get; set; } = Color.Black;

	[Property][Group("Outlines")] public bool Outline { get; set; } = true;
	[Property][Range(0, 1)][Step(.001f)][Group("Outlines")] public float OutlineOpacity { get; set; } = 1f;
	[Property][Range(1, 10)][Step(1)][Group("Outlines")] public float OutlineThickness { get; set; } = 2;

	[Property][Group("Center Dot")] public bool CenterDot { get; set; } = true;
	[Property][Range(0, 1)][Step(.001f)][Group("Center Dot")] public float CenterDotOpacity { get; set; } = 1;
	[Property][Range(1, 10)][Step(1)][Group("Center Dot")] public int CenterDotThickness { get; set; } = 1;

	[Property][Group("Dynamics")] public bool UseDynamicPosition { get; set; } = true;
	[Property][Group("Dynamics")] public bool UseDynamicLineOffset { get; set; } = false;
	[Property][Group("Dynamics")] public float DynamicsScale { get; set; } = 1f;
	[Property][Group("Dynamics")] public float DynamicsInterp { get; set; } = .028f;

	[DefaultValue(false)] private bool IsVisible { get; set; }
	private RealTimeSince TimeSinceShow;

	protected override void OnFixedUpdate()
	{
		// The hit marker shows for a fifth of a second.
		if ( IsVisible && TimeSinceShow > 0.2f ) { IsVisible = false; StateHasChanged(); }

		// With both dynamic options off, the tick does nothing beyond the hit-marker check.
		if ( !UseDynamicLineOffset && !UseDynamicPosition )
			return;

		if ( UseDynamicLineOffset )
		{
			var weapon = Scene.GetLocal<Weapon>().FirstOrDefault();
			if ( weapon.IsValid() )
			{

				var spread = weapon.GetCurrentSpread();

				// Spread is scaled into the offset range, e.g. a spread of 0.02 at scale 1 gives
				// 14.4.
				var spreadTarg = spread * 720f * DynamicsScale;
				// The blend fraction is Time.Delta / DynamicsInterp, so a 0.014 s step with the
				// default 0.028 moves halfway to the target each tick.
				LinesOffset = MathX.LerpTo( LinesOffset, spreadTarg, Time.Delta * (1f / DynamicsInterp) );
			}
			else
			{
				// Without a valid local weapon the lines close in on the centre.
				LinesOffset = 0;
			}
		}
		
		if (UseDynamicPosition && Aimbob.Instance.IsValid())
		{
			// Recentring first means a near-zero aim offset leaves the crosshair at screen centre.
			PositionX = PositionY = 50f;
			
			if ( Aimbob.Instance.AngleOffset.IsNearlyZero(1e-6) )
				return;
			
			var camera = Scene.Camera;
			// A point far along the eye direction is projected to normalised screen space and
			// scaled by 100 to match the 0 to 100 range of PositionX and PositionY.
			var posTarget = camera.PointToScreenNormal( Scene.Camera.WorldPosition + PlayerController.Local.EyeAngles.Forward * 65535 ) * 100;

			PositionX = posTarget.x;
			PositionY = posTarget.y;
		}
	}

	/// <summary>
	/// Flashes the crosshair
	/// </summary>
	public void HitMarker()
	{	
		IsVisible = true;
		TimeSinceShow = 0;
		
		StateHasChanged();
	}
}
