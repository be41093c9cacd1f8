/*
 * Evaluates a quadratic Bézier curve from exactly three nodes (start, control and end) for a
 * tweened path, and draws its control polygon as red gizmo lines; closing the path does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoSplineQuadraticBezierSolver : AbstractGoSplineSolver
{
	public GoSplineQuadraticBezierSolver( List<Vector3> nodes )
	{
		_nodes = nodes;
	}


	/// <summary>
	/// Closed-form arc length of the curve. When start - 2*control + end is zero, the control point
	/// is the midpoint and the speed is constant, so the length is twice the start-to-control
	/// distance; for example, start (0,0,0), control (1,0,0) and end (2,0,0) give 2.
	/// </summary>
	protected float quadBezierLength( Vector3 startPoint, Vector3 controlPoint, Vector3 endPoint )
	{
		var derivitive = new Vector3[2];
		derivitive[0] = controlPoint - startPoint;
		derivitive[1] = startPoint - 2 * controlPoint + endPoint;

		if( derivitive[1] != Vector3.zero )
		{
			var a = 4.0f * Vector3.Dot( derivitive[1], derivitive[1] );
			var b = 8.0f * Vector3.Dot( derivitive[0], derivitive[1] );
			var c = 4.0f * Vector3.Dot( derivitive[0], derivitive[0] );
			var d = 4.0f * c * a - b * b;
			var e = 2.0f * a + b;
			var f = a + b + c;
			var g = 0.25f / a;
			var h = d / ( 8.0f * Mathf.Pow( a, 1.5f ) );

			// Collinear points give d = 0, and the log term then drops out (a log argument may be 0)
			return g * ( e * Mathf.Sqrt( f ) - b * Mathf.Sqrt( c ) ) + ( d == 0 ? 0 : h * ( Mathf.Log( 2.0f * Mathf.Sqrt( a * f ) + e ) - Mathf.Log( 2.0f * Mathf.Sqrt( a * c ) + b ) ) );
		}

		return 2 * derivitive[0].magnitude;
	}


	public override void closePath()
	{}


	public override Vector3 getPoint( float t )
	{
		var invt = 1 - t;
		return invt * invt * _nodes[0] + 2 * invt * t * _nodes[1] + t * t * _nodes[2];
	}


	public override void drawGizmos()
	{
		var oldColor = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawLine( _nodes[0], _nodes[1] );
		Gizmos.DrawLine( _nodes[1], _nodes[2] );
		Gizmos.color = oldColor;
	}
}
