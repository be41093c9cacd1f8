/// <summary>
/// Go supports multi-node arcs. If you have 3 nodes a Bezier would take 1 and 2 for the handles.
/// If you had 4 nodes it would take 1, 2 and 3 for the handles.
/// </summary>
public enum GoSplineType
{
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom		// uses all provided nodes
}
