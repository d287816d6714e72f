// Stand-in for the engine's camera and the screen-effect, light, text, decal and particle components.
namespace Sandbox;

public class CameraComponent : Component
{
	/// <summary>Horizontal field of view in degrees.</summary>
	[Property] public float FieldOfView { get; set; } = 60;

	float Aspect => Screen.Size.y > 0 ? Screen.Size.x / Screen.Size.y : 16f / 9f;
	float TanHalf => MathF.Tan( MathX.DegreeToRadian( FieldOfView ) / 2 );

	/// <summary>Screen position of a world point: 0..1 across, 0..1 down, (0.5, 0.5) at the centre.</summary>
	public Vector2 PointToScreenNormal( Vector3 world )
	{
		var local = WorldRotation.Inverse * (world - WorldPosition);
		var depth = MathF.Max( MathF.Abs( local.x ), 1e-4f );
		var right = -local.y / (depth * TanHalf);
		var up = local.z / (depth * TanHalf / Aspect);
		return new Vector2( 0.5f + right / 2, 0.5f - up / 2 );
	}

	/// <summary>Ray through a screen position given as 0..1 (x, y; z unused).</summary>
	public Ray ScreenNormalToRay( Vector3 normal )
	{
		var r = WorldRotation;
		var dir = r.Forward + r.Right * ((normal.x * 2 - 1) * TanHalf) + r.Up * ((1 - normal.y * 2) * TanHalf / Aspect);
		return new Ray( WorldPosition, dir );
	}

	public Ray ScreenPixelToRay( Vector2 pixel ) => ScreenNormalToRay( new Vector3( pixel.x / Screen.Size.x, pixel.y / Screen.Size.y, 0 ) );
}

public class Vignette : Component
{
	[Property] public Color Color { get; set; } = Color.Black;
	[Property] public float Intensity { get; set; }
}

public class PointLight : Component
{
	[Property] public Color LightColor { get; set; } = Color.White;
}

public class TextRenderer : Component
{
	[Property] public string Text { get; set; }
}

public class Decal : Component
{
	[Property] public Color ColorTint { get; set; } = Color.White;
}

public class ParticleEffect : Component
{
	[Property] public bool ApplyColor { get; set; }
	[Property] public Color Tint { get; set; } = Color.White;
	[Property] public ParticleFloat Pitch { get; set; }
	[Property] public ParticleFloat Yaw { get; set; }
	[Property] public ParticleFloat Scale { get; set; } = 1f;
}

/// <summary>A particle value; only the constant form is kept.</summary>
public struct ParticleFloat
{
	public float ConstantValue { get; set; }
	public static implicit operator ParticleFloat( float value ) => new() { ConstantValue = value };
}
