/*
 * A vehicle that stays still until StartSimulate frees its parts' physics. StartSimulate sets
 * wheel torque from the dismount power and gives an optional push body a fading shove over ten
 * physics steps. FixedUpdate then pushes the move body every step. Update turns either the move
 * body's speed or the slowest working motor wheel's speed into an engine audio value, where a
 * negative value means silent. Awake loads poses from a Resources folder named after the object
 * and claims every child VehiclePart, so those parts can read the crash particle name.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

/// <summary>
/// Управление поведением транспортных средств.
/// </summary>
public class Vehicle : BaseShopElement
{
    /// <summary>
    /// Предустановленные позы куклы.
    /// </summary>
    public DollPose[] Poses { get { return _poses; } }
    private DollPose[] _poses;

    /// <summary>
    /// Название эффекта "Удара" для технических средств.
    /// </summary>
    public string CrashParticleName
    {
        get { return _crashParticleName; }
    }

    public float EngineAudioValue
    {
        get { return _engineAudioValue; }
    }

    public int AddDollHoldersBreakForce
    {
        get { return _addDollHoldersBreakForce; }
    }

    public float DollPoseStrength
    {
        get { return _dollPoseStrength; }
    }

    /// <summary>
    /// This list is filled only in StartSimulate, so the wheel branch of Update does nothing before
    /// then.
    /// </summary>
    private readonly List<VehicleWheel> _torquedWheels = new List<VehicleWheel>();
    private readonly List<VehicleWheel> _notBrokentorquedWheels = new List<VehicleWheel>();
    private readonly List<VehiclePart> _parts = new List<VehiclePart>();
    private bool _engineBroken;
    private float _dismountPower;

    [SerializeField, Space(10)]
    private int _speed = 100;

    [SerializeField]
    private int _maxTorque = 20;

    [SerializeField]
    private int _addDollHoldersBreakForce;

    [SerializeField]
    private float _dollPoseStrength = 1;

    [SerializeField]
    private string _crashParticleName = "Crash";

    [SerializeField]
    private Rigidbody _pushBody;

    [SerializeField]
    private Vector2 _pushBodyForce;

    [SerializeField]
    private Rigidbody _moveBody;

    [SerializeField]
    private Vector2 _moveBodyForce;

    [SerializeField]
    private EngineAudio _engineAudio;

    [SerializeField]
    private bool _useMoveBodyForEngineAudio;

    [SerializeField,Space(10)]
    private float _engineAudioValue;

    private void Awake()
    {
        // Removing "(Clone)" makes an instantiated copy load the same folder, so "Car(Clone)"
        // reads "Poses/Car/".
        _poses = Resources.LoadAll<DollPose>("Poses/" + name.Replace("(Clone)", string.Empty) + "/");

        VehiclePart[] allParts = GetComponentsInChildren<VehiclePart>();

        for (int i = 0; i < allParts.Length; i++)
        {
            allParts[i].Vehicle = this;
            _parts.Add(allParts[i]);
        }
    }

    private void Update()
    {
        if (_engineAudio == null)
            return;

        // The value is pushed before it is recomputed below, so the audio follows one frame
        // behind.
        _engineAudio.Value = _engineAudioValue;

        // A negative value mutes the engine, and any value of zero or above unmutes it.
        if (_engineAudioValue < 0 && !_engineAudio.IsMuted)
            _engineAudio.IsMuted = true;
        else if (_engineAudioValue >= 0 && _engineAudio.IsMuted)
            _engineAudio.IsMuted = false;


        if (_useMoveBodyForEngineAudio)
        {
            if (_moveBody == null)
                return;

            // For example, speed 5 with a force of (30, 40), whose magnitude is 50, gives 5 * 100
            // / 50 = 10.
            if (_moveBody.isKinematic)
                _engineAudioValue = -1;
            else
                _engineAudioValue = _moveBody.velocity.magnitude * 100 / _moveBodyForce.magnitude;

            return;
        }

        if (_engineBroken || _torquedWheels.Count == 0)
            return;

        // The engine is assumed broken until an unbroken motor wheel is found; once every motor
        // wheel has broken, this branch stops running.
        _engineBroken = true;

        _notBrokentorquedWheels.Clear();

        foreach (VehicleWheel wheel in _torquedWheels)
        {
            if (wheel.IsBroken)
                continue;

            _notBrokentorquedWheels.Add(wheel);
            _engineBroken = false;
        }

        if (_engineBroken)
        {
            _engineAudioValue = -1;
            return;
        }

        // Sorting ascending by angular speed puts the slowest working wheel first.
        _notBrokentorquedWheels.Sort(
            (wheel1, wheel2) => wheel1.AngularSpeed.CompareTo(wheel2.AngularSpeed)
            );

        VehicleWheel slowestWheel = _notBrokentorquedWheels[0];

        // For example, AngularSpeed 5 with a motor targetVelocity of 600 gives 5 * 60 / 600 = 0.5.
        _engineAudioValue = slowestWheel.AngularSpeed * 60 / slowestWheel.HingeJoint.motor.targetVelocity;
    }

    public void StartSimulate(float dismountPower)
    {
        _dismountPower = dismountPower;

        for (int i = 0; i < _parts.Count; i++)
        {
            _parts[i].rigidbody.isKinematic = false;
        }

        VehicleWheel[] wheels = GetComponentsInChildren<VehicleWheel>();

        for (int i = 0; i < wheels.Length; i++)
        {
            // Torque lies between a quarter and all of _maxTorque, chosen by dismount power and
            // then varied by 10%. For example, with max 20 and power 0.5, Lerp gives 12.5, so
            // torque falls between 11.25 and 13.75. Lerp clamps power to 0–1.
            wheels[i].Init(
                UnityEngine.Random.Range(0.9f, 1.1f) * Mathf.Lerp(_maxTorque * 0.25f, _maxTorque, _dismountPower),
                _speed);

            // Only wheels with a motor are tracked for engine audio.
            if (wheels[i].HingeJoint.useMotor)
                _torquedWheels.Add(wheels[i]);
        }

        if (_pushBody == null)
            return;

        _pushBody.isKinematic = false;
        // The Vector2 force is converted to a Vector3 with z = 0 before it is scaled.
        StartCoroutine(Push((_pushBodyForce * _dismountPower), 10));
    }

    /// <summary>
    /// Возвращает количество сломанных кусков техники.
    /// </summary>
    /// <returns>Количество сломанных кусков техники.</returns>
    public int GetBrokenPartsCount()
    {
        var count = 0;

        foreach (VehiclePart part in _parts)
        {
            if (part.IsBroken)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Добавляет силу к всем кускам техники.
    /// </summary>
    /// <param name="force">Сила.</param>
    public void AddForce(Vector2 force)
    {
        foreach (VehiclePart part in _parts)
        {
            // Broken parts are skipped, so force goes only to pieces that are still attached.
            if (part.IsBroken)
                continue;

            part.Rigidbody.AddForce(force);
        }
    }

    private void FixedUpdate()
    {
        if (Game.Instanse == null || _moveBody == null)
            return;

        // Before StartSimulate, _dismountPower is 0, so this adds no force.
        _moveBody.AddRelativeForce(_moveBodyForce * _dismountPower);
    }

    private IEnumerator Push(Vector3 force, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // The force fades linearly. With 10 frames, step 0 gets full force and step 9 gets a
            // tenth, and it never reaches zero.
            _pushBody.AddForce(force * Mathf.Lerp(1f, 0f, (float) i / frames));
            yield return new WaitForFixedUpdate();
        }
    }
}
