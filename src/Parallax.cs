/*
 * Moves and scales an object against the main camera to fake depth. Start records the object's
 * position and scale and the camera's position and orthographic size. Each LateUpdate rebuilds
 * position and scale from the camera's offset and zoom ratio relative to those starting values,
 * weighted by Strength in [-1, 1].
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    private Transform _transform;

    private Vector3 _originPosition;
    private Vector3 _originScale;
    private Camera _camera;

    private float _cameraOriginOrtho;
    private Vector3 _cameraOriginPosition;


    private float _orthoDiff;
    private Vector3 _cameraPositionDiff;
    private Vector3 _newPosition;

    [SerializeField, Range(-1, 1)]
    private float _strength;
    [SerializeField]
    private float _zCoeff;


    private void Start()
    {
        _transform = transform;
        _originPosition = _transform.position;
        _originScale = _transform.localScale;

        _camera = Camera.main;
        _cameraOriginOrtho = _camera.orthographicSize;
        _cameraOriginPosition = _camera.transform.position;
    }


    private void LateUpdate()
    {
        // Skips the frame while the size is NaN, which would otherwise spread into position and
        // scale.
        if (float.IsNaN(_camera.orthographicSize))
            return;

        _orthoDiff = (_camera.orthographicSize / (_cameraOriginOrtho));
        _cameraPositionDiff = _camera.transform.position - _cameraOriginPosition;
        _newPosition = _originPosition + _strength*(_cameraPositionDiff + (_orthoDiff - 1)*(_originPosition + _strength*_cameraPositionDiff - _camera.transform.position));
        _newPosition.z = _originPosition.z + _strength*_zCoeff;

        _transform.position = _newPosition;
        // Scale is lerped by Strength. For example, zoom from size 5 to 10 gives a ratio of 2, and
        // Strength 0.5 yields 1 + 0.5·(2−1) = 1.5 times the original scale.
        _transform.localScale = _originScale*Lerp(1f, _orthoDiff, _strength);
    }


    public float Strength
    {
        get { return _strength; }
        set { _strength = Mathf.Clamp(value, -1, 1); }
    }

    public float ZCoeff
    {
        get { return _zCoeff; }
        set { _zCoeff = value; }
    }


    private static float Lerp(float start, float end, float value)
    {
        return start + value * (end - start);
    }

}
