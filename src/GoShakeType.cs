/// <summary>
/// lets you define which shake (or shakes) you want shaken
/// </summary>
[System.Flags]
public enum GoShakeType
{
	Position = 1 << 0,
	Scale = 1 << 1,
	Eulers = 1 << 2
}
