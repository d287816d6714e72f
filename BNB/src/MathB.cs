/*
 * Static helpers for rounding, integer wrapping, cone hit tests, snapping directions to horizontal
 * axes and solving a projectile launch angle. RoundToInt feeds the vector rounding and both
 * cardinal-direction methods, and IsBBoxHitByCone runs IsPointInsideCone on each box corner before
 * its own line tests. No state is kept.
 */
using System;
using Sandbox;

namespace BNB;

/// <summary>
/// This class contains Math functions that can be useful but are not already included in the vanilla Math functions
/// </summary>
public static class MathB
{
	[Description( "Approaches 1 but never reaches it as the inputNumber increases" )]
	public static float ExponentialDecay( float inputNumber, float decayRate )
	{
		return 1.0f - (float)Math.Exp( -decayRate * inputNumber );
	}

	[Description( "Approaches 1 but never reaches it as the inputNumber increases" )]
	public static int ExponentialDecay( int inputNumber, float decayRate )
	{
		return (int)(1 - Math.Exp( -decayRate * inputNumber ));
	}

	[Description( "Round to nearest int" )]
	public static int RoundToInt( float inputNumber )
	{
		// Adds or subtracts 0.5 and truncates toward zero, so halves round away from zero: 2.5
		// gives 3, -2.5 gives -3, 2.4 gives 2.
		return (int)(inputNumber >= 0 ? inputNumber + 0.5f : inputNumber - 0.5f);
	}

	[Description( "Round a vector3 to the nearest Vector3Int" )]
	public static Vector3Int RoundToVector3Int( Vector3 vector )
	{
		return new Vector3Int( RoundToInt( vector.x ), RoundToInt( vector.y ), RoundToInt( vector.z ) );
	}

	[Description( "Is the provided point inside of the cone" )]
	public static bool IsPointInsideCone( Vector3 origin, float radius, Vector3 direction, float angle, Vector3 point )
	{
		if ( origin.Distance( point ) > radius )
			return false;

		var forward = direction.Normal;
		var toPoint = Vector3.Direction( origin, point );
		// Both vectors are unit length, so the dot product is the cosine of the angle between the
		// cone axis and the point.
		var cosAngle = Vector3.Dot( forward, toPoint );

		// angle is the full aperture in degrees, so half of it is used; a 90 degree cone accepts
		// points within 45 degrees of the axis (cosine about 0.707).
		var cosHalfAngle = MathF.Cos( MathX.DegreeToRadian( angle / 2 ) );

		return cosAngle >= cosHalfAngle;
	}

	[Description( "Is the provided bbox hit by the cone" )]
	public static bool IsBBoxHitByCone( BBox bbox, Vector3 origin, float radius, Vector3 direction, float angle )
	{
		// If angle > 180 we use the opposite direction but the same angle
		var forward = direction.Normal * (angle > 180f ? -1f : 1f);

		foreach ( var point in bbox.Corners )
		{
			if ( IsPointInsideCone( origin, radius, direction, angle, point ) )
				return true;
		}

		var mainLine = new Line( origin, origin + (forward * radius) );
		// Takes the point on the axis segment nearest the box center; if it lies in the box,
		// within a small tolerance, the axis passes through the box.
		if ( bbox.Contains( mainLine.ClosestPoint( bbox.Center ), 0.0001f ) )
			return true;

		var endCenter = origin + forward * radius;
		// Radius of the cone's end disk: radius 100 and angle 90 give 100 * tan 45° = 100.
		var coneRadius = radius * MathF.Tan( MathX.DegreeToRadian( angle ) / 2f );

		// Cast 12 lines along the edge of the cone to see if they make contact with the cube
		var right = Vector3.Cross( forward, Vector3.Up ).Normal;
		var up = Vector3.Cross( forward, right ).Normal;

		int rays = 12;
		for ( int i = 0; i < rays; i++ )
		{
			// Steps of 30 degrees around the rim; each ray runs from the apex to a rim point and
			// is tested like the axis.
			float theta = 2 * MathF.PI * i / rays;
			float offsetUp = MathF.Cos( theta ) * coneRadius;
			float offsetRight = MathF.Sin( theta ) * coneRadius;

			var point = endCenter + (up * offsetUp) + (right * offsetRight);
			var line = new Line( origin, point );
			if ( bbox.Contains( line.ClosestPoint( bbox.Center ), 0.0001f ) )
				return true;
		}

		return false;
	}

	[Description( "Make the integer loop within 0 and the module number given" )]
	public static int WrapAround( int number, int module )
	{
		// C# remainder keeps the dividend's sign, so -1 % 5 is -1 and the next step lifts it to 4;
		// a module of 0 throws DivideByZeroException.
		int result = number % module;

		if ( result < 0 )
			result += module;

		return result;
	}

	[Description( "Finds the nearest cardinal direction (Vector3.Right Vector3.Forward etc...)" )]
	public static Vector3 NearestCardinal( [Description( "A directional direction" )] Vector3 direction )
	{
		var normal = direction.Normal;

		// Only x and y are compared, with ties going to x: (0.6, 0.8, 0) gives (0, 1, 0), while a
		// mostly vertical input rounds to the zero vector.
		if ( Math.Abs( normal.x ) >= Math.Abs( normal.y ) )
			return new Vector3( RoundToInt( normal.x ), 0, 0 );

		return new Vector3( 0, RoundToInt( normal.y ), 0 );
	}

	[Description( "Find the second nearest cardinal direction compared to the one provided" )]
	public static Vector3 SecondNearestCardinal( Vector3 direction, Vector3 nearestCardinal )
	{
		var normal = direction.Normal;
		// Removes the part along the given cardinal before choosing again: (0.8, 0.6, 0) with (1,
		// 0, 0) leaves (0, 0.6, 0) and returns (0, 1, 0).
		normal -= nearestCardinal * Math.Abs( Vector3.Dot( normal, nearestCardinal ) );

		if ( Math.Abs( normal.x ) >= Math.Abs( normal.y ) )
			return new Vector3( RoundToInt( normal.x ), 0, 0 );

		return new Vector3( 0, RoundToInt( normal.y ), 0 );
	}

	// https://www.omnicalculator.com/physics/trajectory-angle
	// vy = v0 * sin(theta)
	// vx = v0 * cos(theta)
	// x = vx * t
	// y = vy * t + (1/2) * gravity * t^2

	[Description( "Calculate the direction a projectile needs to be thrown at to reach the end position" )]
	public static Vector3 CalculateLaunchDirection( [Description( "The initial position" )] Vector3 start, [Description( "The target position" )] Vector3 end, [Description( "The initial speed in units/second" )] float speed, [Description( "The constant force being applied in units/second" )] float gravity, [Description( "There will always be two trajectories intersecting, a higher and lower one" )] bool useLowTrajectory, [Description( "How long the projectile takes to reach the position, 0 if it can't reach" )] out float timeToReach )
	{
		var x = new Vector3( end.x - start.x, end.y - start.y, 0 );
		var horizontalDistance = x.Length;
		var verticalDistance = end.z - start.z;
		var v0sq = speed * speed;

		// Discriminant of tan θ = (v² ± √(v⁴ − g(g·x² + 2·y·v²))) / (g·x), x horizontal and y
		// vertical distance; clamping at 0 gives the single-root angle instead of NaN.
		var discriminant = MathF.Max( v0sq * v0sq - gravity * (gravity * horizontalDistance * horizontalDistance + 2 * verticalDistance * v0sq), 0 );
		var sqrDiscriminant = MathF.Sqrt( discriminant );
		// Example: speed 10, gravity 10, x 5, y 0 give a root of about 86.6, so the low angle is
		// atan(13.4 / 50) ≈ 15° and the high one atan(186.6 / 50) ≈ 75°.
		var angle = MathF.Atan( (useLowTrajectory ? v0sq - sqrDiscriminant : v0sq + sqrDiscriminant) / (gravity * horizontalDistance) );

		var flatDirection = x.Normal;
		var cos = MathF.Cos( angle );
		var sin = MathF.Sin( angle );
		var direction = new Vector3( flatDirection.x * cos, flatDirection.y * cos, sin );

		// If negative, we can't reach the end position
		if ( discriminant == 0 )
		{
			timeToReach = 0;
			return direction;
		}

		// Horizontal distance over horizontal speed; the 15° example takes about 5 / 9.66 ≈ 0.52
		// seconds.
		timeToReach = horizontalDistance / (speed * MathF.Cos( angle ));
		return direction;
	}
}
