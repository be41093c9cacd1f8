/// <summary>
/// lets you define how looping should work
/// </summary>
public enum GoLoopType
{
	RestartFromBeginning,
	PingPong
}
