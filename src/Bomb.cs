/*
 * Makes a physics object explode when it is hit hard enough, when its timer runs out after
 * dismount starts, or when another bomb's blast reaches it. Collisions and chained blasts go
 * through DoBlow, which sets _isBlowed and schedules Blow after a delay. Blow hides the object,
 * plays the effects and shakes the camera, then BlowCoroutine grows a sphere over _blowTime. Each
 * step pushes rigidbodies, damages doll parts and sets off nearby bombs, and the object is
 * destroyed at the end. During replay playback, Update turns the renderer back on while the replay
 * time is earlier than the stored blow time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ReplaySystem;
using SimpleLocalization.Models;

[RequireComponent(typeof(Collider), typeof(Rigidbody), typeof(Renderer))]
public class Bomb : MonoBehaviour
{
    #region Fields

    [SerializeField]
    float _triggerForce = 10;
    [SerializeField]
    float _blowForce = 100;
    [SerializeField]
    float _blowRadius = 15f;

    [SerializeField]
    float _blowTime = 0.1f;

    [SerializeField]
    float _cameraShake = 1;

    /// <summary>
    /// Set by DoBlow as soon as a blast is scheduled, so later collisions, chained blasts and the
    /// dismount timer do not start a second one.
    /// </summary>
    bool _isBlowed;

    /// <summary>
    /// _pos, _radius and _force hold the current blast step from BlowCoroutine; OnDrawGizmos draws
    /// them.
    /// </summary>
    Vector3 _pos;
    float _radius;
    float _force;

    [SerializeField]
    ParticleSystem _blowParticles;
    [SerializeField]
    AudioSource _sound;

    [SerializeField]
    float _blowDelay;
    /// <summary>
    /// Seconds after dismount starts before the bomb goes off by itself; zero or less means no
    /// timer.
    /// </summary>
    [SerializeField]
    float _blowTimer;

    [SerializeField]
    bool _isTNT;

    #endregion

    #region Properties

    public Renderer Renderer
    {
        get
        {
            return renderer;
        }
    }

    #endregion

    float _pitch;

    /// <summary>
    /// Set to float.MaxValue in Awake, so before any blast every replay time counts as earlier.
    /// </summary>
    float _blowTimeForReplay;

    public void Blow(float blowTime)
    {
        _blowTimeForReplay = blowTime;
        _isBlowed = true;

        renderer.enabled = false;
        collider.enabled = false;
        rigidbody.isKinematic = true;
        // Child colliders are turned off as well, so the hidden bomb no longer collides or shows
        // up in overlap queries.
        var colliders = GetComponentsInChildren<Collider>();
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].enabled = false;
        var joint = GetComponent<Joint>();
        if (joint != null)
            Destroy(joint);

        if (_blowParticles != null)
            _blowParticles.Play(true);
        if (_sound != null)
            _sound.Play();

        // Needs a CameraFollow in the scene. With the defaults the shake lasts 0.4 s (0.1 × 4)
        // with strength 0.15 (100 × 1 × 0.0015).
        FindObjectOfType<CameraFollow>().Shake(_blowTime * 4, _blowForce * _cameraShake * 0.0015f);

        // Without a Game no force is applied and the object is not destroyed.
        if (Game.Instanse != null)
            StartCoroutine(BlowCoroutine());


        if (_isTNT && Game.Instanse != null && Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.TNT)
            App.UserData.GoalValue.Add(1);

        if (Game.Instanse != null)
        {
            // The recorded path and the "Blow" event let a replay find this object and run the
            // blast again.
            if (Game.Instanse.ReplayManager.IsRecording)
                Game.Instanse.ReplayManager.AddEvent(ReplayManager.GetGameObjectPath(transform), "Blow", 
                    Game.Instanse.ReplayManager.RecordTime);
        }
    }

    public void BlowDelayed()
    {
        DoBlow(_blowDelay);
    }

    void DoBlow(float delay = 0)
    {
        if (_isBlowed)
            return;

        _isBlowed = true;

        StartCoroutine(Delayed(() => { Blow(0); }, delay));
    }

    IEnumerator BlowCoroutine()
    {
        float time = 0;
        float progress = 0;

       _pos = transform.position;

        // With the defaults (_blowTime 0.1) and a fixed step of 0.02 there are five steps:
        // progress 0, 0.2 … 0.8, radius 0, 3 … 12, and force 100, 80 … 20.
        while (time < _blowTime)
        {
            progress = time / _blowTime;
            _radius = Mathf.Lerp(0, _blowRadius, progress);

            var colliders = Physics.OverlapSphere(_pos, _radius);

            for (int i = 0; i < colliders.Length; i++)
            {
                var body = colliders[i].attachedRigidbody;
                if (body == null || body == rigidbody)
                    continue;

                _force = Mathf.Lerp(_blowForce, 0, progress);

                body.AddExplosionForce(_force, _pos, _radius, 0.25f, ForceMode.Impulse);

                var bomb = body.GetComponent<Bomb>();
                // A bomb is set off only when 40% of the current force reaches its trigger force.
                // With a trigger of 10, force 40 does it and force 20 does not. The random delay
                // spreads out chained blasts.
                if (bomb != null && !bomb._isBlowed && _force * 0.4f >= bomb._triggerForce)
                    bomb.DoBlow(UnityEngine.Random.Range(0.08f, 0.12f));
                else
                {
                    var part = body.GetComponent<DollPart>();
                    if (part == null)
                        continue;
                    // Any other body with a DollPart takes half the force as damage at its own
                    // position; force 80 gives 40.
                    part.Damage((int)(_force * 0.5f), new Vector3[] { part.transform.position }, 1);
                }
            }

            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        // Waits out the particle duration before Destroy.
        if (_blowParticles != null)
            yield return new WaitForSeconds(_blowParticles.duration);

        Destroy(gameObject);
    }

    IEnumerator Delayed(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);

        action();
    }

    void Awake()
    {
        _replayManager = FindObjectOfType<ReplayManager>();

        // The random pitch is multiplied by Time.timeScale in Update, so slow motion lowers the
        // sound.
        _pitch = UnityEngine.Random.Range(0.8f, 1.2f);

        _blowTimeForReplay = float.MaxValue;

        // The OnStartDismount subscription is removed again in OnDestroy.
        if (Game.Instanse == null)
            rigidbody.isKinematic = true;
        else
            Game.Instanse.StartDismount += OnStartDismount;

        if (_sound != null)
        {
            _sound.enabled = App.UserData.Sound.Value;
        }
    }

    ReplayManager _replayManager;

    void Update()
    {
        if (_sound != null && _sound.pitch != Time.timeScale * _pitch)
            _sound.pitch = Time.timeScale * _pitch;

        if (_replayManager == null || !_replayManager.IsPlaying)
        {
            return;
        }

        if (_replayManager.ReplayTime < _blowTimeForReplay && !Renderer.enabled)
        {
            Renderer.enabled = true;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only a relative impact speed of at least _triggerForce sets the bomb off.
        if (_isBlowed || collision.relativeVelocity.magnitude < _triggerForce)
            return;

        DoBlow(_blowDelay);
    }

    void OnDestroy()
    {
        if (Game.Instanse != null)
            Game.Instanse.StartDismount -= OnStartDismount;
    }

    void OnDrawGizmos()
    {
        if (!_isBlowed)
            return;

        // The color goes from green at zero force to red at full _blowForce.
        Gizmos.color = Color.Lerp(Color.green, Color.red, _force / _blowForce);
        Gizmos.DrawWireSphere(_pos, _radius);
    }

    void OnStartDismount()
    {
        if (_blowTimer > 0)
            StartCoroutine(Delayed(() => { if (!_isBlowed) Blow(0); }, _blowTimer));
    }
}
