/// <summary>
/// Enumerates four tween states: Running, Paused, Complete and Destroyed.
/// </summary>
public enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}
