// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the spline solvers: a list of nodes, a point for a time from 0 to 1, closing the path.
/// </summary>
public abstract class AbstractGoSplineSolver
{
    protected List<Vector3> _nodes;

    public abstract void closePath();

    public abstract Vector3 getPoint(float t);

    public virtual void drawGizmos()
    {
    }
}
