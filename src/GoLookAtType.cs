/// <summary>
/// used by GoTransformPositionPath to determine if the position should be rotated before transforming
/// </summary>
public enum GoLookAtType
{
	None,
	NextPathNode,
	TargetTransform
}
