/*
 * Evaluates a Catmull-Rom spline whose first and last nodes act only as end control points, and
 * can turn the path into a loop by rebuilding those two control points around the start node.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoSplineCatmullRomSolver : AbstractGoSplineSolver
{
	public GoSplineCatmullRomSolver( List<Vector3> nodes )
	{
		_nodes = nodes;
	}


	public override void closePath()
	{
		// Drops the old end control points, then appends the start node if the path does not
		// already end on it, so the loop returns to its first point.
		_nodes.RemoveAt( 0 );
		_nodes.RemoveAt( _nodes.Count - 1 );

		if( _nodes[0] != _nodes[_nodes.Count - 1] )
			_nodes.Add( _nodes[0] );

		var startsToCp1 = Vector3.Distance( _nodes[0], _nodes[1] );
		var startsToLastCp = Vector3.Distance( _nodes[0], _nodes[_nodes.Count - 2] );
		var ratio = startsToLastCp / Vector3.Distance( _nodes[1], _nodes[0] );

		var newCp = _nodes[0] + ( ( _nodes[1] - _nodes[0] ) * ratio );
		var endsToSecondCp = startsToCp1;
		ratio = endsToSecondCp / Vector3.Distance( _nodes[_nodes.Count - 2], _nodes[0] );
		var newCp2 = _nodes[0] + ( ( _nodes[_nodes.Count - 2] - _nodes[0] ) * ratio );

		_nodes.Insert( 0, newCp2 );
		_nodes.Add( newCp );
	}


	public override Vector3 getPoint( float t )
	{
		// The curve passes through every node except the two outer ones, which gives Count - 3
		// sections. With 5 nodes and t = 0.75 this picks section 1 with u = 0.5, using nodes 1 to
		// 4. At t = 1 it is clamped to section 1 with u = 1 instead of indexing past the list.
		var numSections = _nodes.Count - 3;
		var currPt = Mathf.Min( Mathf.FloorToInt( t * numSections ), numSections - 1 );
		var u = t * numSections - currPt;

		var a = _nodes[currPt];
		var b = _nodes[currPt + 1];
		var c = _nodes[currPt + 2];
		var d = _nodes[currPt + 3];

		return .5f * ( ( -a + 3f * b - 3f * c + d ) * ( u * u * u ) + ( 2f * a - 5f * b + 4f * c - d ) * ( u * u ) + ( -a + c ) * u + 2f * b );
	}


	public override void drawGizmos()
	{
		if( _nodes.Count < 2 )
			return;

		var oldColor = Gizmos.color;
		Gizmos.color = new Color( 1, 1, 1, 0.3f );
		Gizmos.DrawLine( _nodes[0], _nodes[1] );
		Gizmos.DrawLine( _nodes[_nodes.Count - 1], _nodes[_nodes.Count - 2] );
		Gizmos.color = oldColor;
	}
}
