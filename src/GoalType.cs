/// <summary>
/// Enumerates twelve goal kinds, from Score and Bones through Meters.
/// </summary>
public enum GoalType
{
	Score,
	Bones,
	Flips,
	Air,
	VehicleParts,
	ScoreWithoutVehicle,
	Velocity,
	TNT,
	Arrows,
	Saws,
	ScoreAlive,
	Meters
}
