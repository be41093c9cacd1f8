/*
 * Evaluates a cubic Bézier curve whose node list holds the start, the end, the first control point
 * and the second control point, in that order, and draws each control handle as a red gizmo line.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoSplineCubicBezierSolver : AbstractGoSplineSolver
{
	public GoSplineCubicBezierSolver( List<Vector3> nodes )
	{
		_nodes = nodes;
	}


	public override void closePath()
	{}


	public override Vector3 getPoint( float t )
	{
		var invt = 1 - t;
		// Index 2 pairs with the start and index 3 with the end, so t = 0 gives nodes[0] and t = 1
		// gives nodes[1].
		return invt * invt * invt * _nodes[0] + 3 * invt * invt * t * _nodes[2] + 3 * invt * t * t * _nodes[3] + t * t * t * _nodes[1];
	}


	public override void drawGizmos()
	{
		var oldColor = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawLine( _nodes[0], _nodes[2] );
		Gizmos.DrawLine( _nodes[3], _nodes[1] );
		Gizmos.color = oldColor;
	}
}
