/*
 * Adds to the base replay recording a curve that samples the vehicle's EngineAudioValue, keyed by
 * this object's hierarchy path and written to Vehicle's _engineAudioValue field.
 */
using ReplaySystem;
using ReplaySystem.Models;
using UnityEngine;

[RequireComponent(typeof(Vehicle))]
public class VehicleReplayElement : BaseReplayElement
{
	private Vehicle _vehicle;

	#region Unity methods

	protected override void Awake()
	{
		base.Awake();

		_vehicle = GetComponent<Vehicle>();
	}

	#endregion

	#region Public methods

	public override void PrepareToRecord()
	{
		base.PrepareToRecord();

		// path to the current GameObject
		string path = ReplayManager.GetGameObjectPath(transform);
		AddCurve(new ReplayCurve(path, typeof(Vehicle), "_engineAudioValue", () => _vehicle.EngineAudioValue));
	}

	#endregion
}
