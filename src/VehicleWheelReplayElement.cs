/*
 * Extends the 2D replay element so that recording also samples the wheel's AngularSpeed into a
 * curve on VehicleWheel's _angularSpeed field, keyed by this object's hierarchy path. Awake caches
 * the required VehicleWheel.
 */
using ReplaySystem;
using ReplaySystem.Models;
using UnityEngine;

[RequireComponent(typeof(VehicleWheel))]
public class VehicleWheelReplayElement : ReplayElement2D
{
    private VehicleWheel _vehicleWheel;

    #region Unity methods

    protected override void Awake()
    {
        base.Awake();

        _vehicleWheel = GetComponent<VehicleWheel>();
    }

    #endregion

    #region Public methods

    public override void PrepareToRecord()
    {
        base.PrepareToRecord();

        // path to the current GameObject
        string path = ReplayManager.GetGameObjectPath(transform);
        AddCurve(new ReplayCurve(path, typeof(VehicleWheel), "_angularSpeed", () => _vehicleWheel.AngularSpeed));
    }

    #endregion
}
