/// <summary>
/// when a Tween has a repeat count with a loopType of PingPong this enum determines how duplicate properties
/// are handled for a tween with a TransitionType of FromTo. None is the default in which case current values
/// are overwritten with the "to" value during the backwards pass. DontAddCurrentProperty will leave the current
/// value as it is during a backwards pass and RemoveRunningProperty will kill the other tween(s).
/// </summary>
public enum GoDuplicatePropertyRuleType
{
	None,
	RemoveRunningProperty,	// the current running tween will be stopped and using the current value as the "from"
	DontAddCurrentProperty	// current running tweens will continue
}
