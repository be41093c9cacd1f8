/// <summary>
/// Six named values, implicitly numbered 0 (Regular) through 5 (Flip) in declaration order.
/// </summary>
public enum ScoreType
{
	Regular,
	BoneBreak,
	Dismembered,
	VehicleBreak,
	Air,
	Flip
}
