/// <summary>
/// lets you control how interpolation is done when doing quaternions or transform.forward
/// </summary>
public enum GoSmoothingType
{
	Lerp,
	Slerp
}
