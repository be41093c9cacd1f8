/// <summary>
/// lets you define what level of output you want to see in the Unity console
/// </summary>
public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error
}
