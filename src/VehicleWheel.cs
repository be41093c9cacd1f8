/*
 * A vehicle wheel: a VehiclePart turning on a hinge joint. Init sets the hinge motor's force and
 * target velocity when the hinge uses its motor, which Vehicle.StartSimulate does with the torque
 * from the dismount power. While the wheel simulates, FixedUpdate keeps AngularSpeed, the spin
 * about the hinge in radians per second, from its body. The value lives in the serialized field
 * _angularSpeed, which the replay records under that name and writes back on playback.
 */
using UnityEngine;

/// <summary>
/// Колесо техники, вращающееся на шарнире.
/// </summary>
[RequireComponent(typeof(HingeJoint))]
public class VehicleWheel : VehiclePart
{
    /// <summary>
    /// Шарнир, на котором крутится колесо.
    /// </summary>
    public HingeJoint HingeJoint { get; private set; }

    /// <summary>
    /// Скорость вращения колеса (радиан в секунду).
    /// </summary>
    public float AngularSpeed
    {
        get { return _angularSpeed; }
    }

    /// <summary>
    /// Записывается и воспроизводится повтором под этим именем.
    /// </summary>
    [SerializeField]
    private float _angularSpeed;

    protected override void Awake()
    {
        base.Awake();

        HingeJoint = GetComponent<HingeJoint>();
    }

    /// <summary>
    /// Задаёт мотору шарнира силу и скорость, если шарнир использует мотор.
    /// </summary>
    /// <param name="torque">Сила мотора.</param>
    /// <param name="speed">Целевая скорость мотора (градусов в секунду).</param>
    public void Init(float torque, float speed)
    {
        if (!HingeJoint.useMotor)
            return;

        JointMotor motor = HingeJoint.motor;
        motor.force = torque;
        motor.targetVelocity = speed;
        HingeJoint.motor = motor;
    }

    private void FixedUpdate()
    {
        // A kinematic wheel (before the dismount, or in a replay) keeps the recorded value.
        if (Rigidbody.isKinematic)
            return;

        // The spin is read about the hinge axis, so it has the sign of the motor's target
        // velocity. For example, 10.47 rad/s against a target of 600 degrees/s is about 1.
        float sign = HingeJoint.axis.z < 0 ? -1f : 1f;
        _angularSpeed = Rigidbody.angularVelocity.z * sign;
    }
}
