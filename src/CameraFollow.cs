/*
 * Moves an orthographic camera smoothly toward a target, widens its view as the target pulls
 * ahead, jitters it while a shake runs, and scales a vignette sprite to match. Awake records the
 * starting ortho size. Update, SetPositionToTarget and the vignette scaling all use that size as
 * the zoom baseline. Shake starts a coroutine that writes the shake strength Update reads.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (Camera))]
public class CameraFollow : MonoBehaviour 
{
	private Transform _transform;
	private Vector3 _velocity;
	private Vector3 _newPosition;
    private float _originOrtho;
    private float _newOrtho;
    private float _orthoVelocity;

    [SerializeField]
    private Transform _target;
	[SerializeField]
	private bool _isFollowTarget;
	[SerializeField]
	private float _time = 1;
    [SerializeField]
    private float _zoom = 0.1f;
	[SerializeField]
	private SpriteRenderer _vignette;
    private Vector3 _vignetteScale;

	public Camera Camera { get; private set; }

	private void Awake()
	{
		_transform = transform;
		Camera = camera;
        // Baseline size: zoom is always a multiple of this, and SetPositionToTarget restores it.
        _originOrtho = OrthoSize;
	}

	private void Start()
	{
		var defaultAspect = 16f / 9f;
		_vignetteScale = _vignette.transform.localScale;
		// Widens the vignette for screens wider than 16:9, e.g. an aspect of 2.0 gives 2.0 / 1.778
		// ≈ 1.125 times the width.
		_vignetteScale.x *= Camera.aspect / defaultAspect;
		_vignette.transform.localScale = _vignetteScale;
	}

	private void Update()
	{
		if (_target == null) return;

		if (IsFollowTarget)
		{
			_newPosition = Vector3.SmoothDamp(_transform.position, _target.position, ref _velocity, _time);
			// Keeps the camera's own depth so the target's z never moves it.
			_newPosition.z = _transform.position.z;
            // No jitter while time is paused.
            if (_shakeStrength > 0 && Time.timeScale > 0)
                _newPosition += new Vector3(Random.Range(-_shakeStrength, _shakeStrength), Random.Range(-_shakeStrength, _shakeStrength));
            _transform.position = _newPosition;
            var distance = ((Vector2)(_target.position - _newPosition)).magnitude;
            // Zoom grows linearly with the planar lag, e.g. with _zoom 0.1 and a lag of 5 units
            // the size becomes 1.5 times the baseline.
            _newOrtho = _originOrtho * (1 + distance * _zoom);
            OrthoSize = Mathf.SmoothDamp(OrthoSize, _newOrtho, ref _orthoVelocity, _time);
		}

        // Scales the vignette by the current zoom ratio so it keeps covering the view, skipped
        // when the size is NaN.
        if (!float.IsNaN(OrthoSize))
		    _vignette.transform.localScale = _vignetteScale * (OrthoSize / _originOrtho);
	}

    public bool IsFollowTarget
    {
        get
        {
            return _isFollowTarget;
        }
        set
        {
            _isFollowTarget = value;
        }
    }

    public float OrthoSize
    {
        get
        {
            return Camera.orthographicSize;
        }
        set
        {
            Camera.orthographicSize = value;
        }
    }

    public Transform Target
    {
        get
        {
            return _target;
        }
        set
        {
            _target = value;
        }
    }

    public void SetPositionToTarget()
    {
        if (_target == null) return;

        _newPosition = _target.position;
        _newPosition.z = _transform.position.z;
        _transform.position = _newPosition;
        OrthoSize = _originOrtho;
    }

    private float _shakeStrength;
    public void Shake(float duration, float strength)
    {
        StartCoroutine(ShakeCoroutine(duration, strength));
    }
    private IEnumerator ShakeCoroutine(float duration, float strength)
    {
        var time = 0f;
        _shakeStrength = strength;
        while (time < duration)
        {
            yield return new WaitForEndOfFrame();
            // Strength fades linearly from its start value to zero as elapsed time nears the
            // duration.
            _shakeStrength = Mathf.Lerp(strength, 0, time / duration);
            time += Time.deltaTime;
        }
        _shakeStrength = 0;
    }
}
