/// <summary>
/// lets you define when your tween should update (ie, at what point in the frame)
/// </summary>
public enum GoUpdateType
{
	Update,
	LateUpdate, // use for Transform tweens to ensure they are updated after anything that might modify the position (such as a Controller)
	FixedUpdate, // use for RigidBody tweens
	TimeScaleIndependentUpdate // inside OnGUI this will tick along happily even when timescale is 0
}
