/*
 * Wraps one particle system so it can be fired on demand at any position, with a strength that
 * scales count, lifetime, speed and size. Awake turns off auto-play and records the system's
 * starting lifetime, speed and size. Each Emit starts again from those originals, so scaling never
 * builds up between calls. Emit moves this one shared transform, so every burst from an element
 * comes from the same object. ParticlesManager hands these elements out by name.
 */
using UnityEngine;

/// <summary>
/// Класс частичек для изменения их стратуа, в зависимости от дополнительных параметров.
/// </summary>
[RequireComponent(typeof (ParticleSystem))]
public class ParticleElement : MonoBehaviour
{
    public int EmissionCount { get { return _emissionCount; } }

    private ParticleSystem _particle;
    private Transform _transform;

    /// <summary>
    /// Начальное время жизни частички.
    /// </summary>
    private float _origLifeTime;

    /// <summary>
    /// Начальная скорость частички.
    /// </summary>
    private float _origSpeed;

    /// <summary>
    /// Начальный размер частичек.
    /// </summary>
    private float _origSize;

    /// <summary>
    /// Нынешнее количество частичек.
    /// </summary>
    private int _count;

    /// <summary>
    /// Нынешнее время жизни частичек.
    /// </summary>
    private float _lifeTime;

    /// <summary>
    /// Нынешняя скорость частичек.
    /// </summary>
    private float _speed;

    /// <summary>
    /// Нынешний размер частичек.
    /// </summary>
    private float _size;

    /// <summary>
    /// Количество частичек, которые будут выпущены.
    /// </summary>
    [SerializeField]
    private int _emissionCount = 10;

    /// <summary>
    /// Максимальная сила, которой может повлиять внешний фактор на количество частичек, а также их время жизни, скорость и размер.
    /// </summary>
    [SerializeField]
    private float _maxStrength = 5;

    /// <summary>
    /// Нужно ли, чтобы внешний фактор влиял на количество частиц.
    /// </summary>
    [SerializeField]
    private bool _affectCount = true;

    /// <summary>
    /// Нужно ли, чтобы внешний фактор влиял на время жизни частиц.
    /// </summary>
    [SerializeField]
    private bool _affectLifeTime = true;

    /// <summary>
    /// Нужно ли, чтобы внешний фактор влиял на скорость частиц.
    /// </summary>
    [SerializeField]
    private bool _affectSpeed = true;

    /// <summary>
    /// Нужно ли, чтобы внешний.фактор влиял на размер частиц.
    /// </summary>
    [SerializeField]
    private bool _affectSize = true;

    private void Awake()
    {
        _particle = particleSystem;
        _transform = transform;

        // Particles then appear only through Emit.
        _particle.playOnAwake = false;

        // These are captured once, because Emit overwrites the system's start values, and reading
        // them later would return the scaled ones.
        _origLifeTime = _particle.startLifetime;
        _origSpeed = _particle.startSpeed;
        _origSize = _particle.startSize;
    }

    /// <summary>
    /// Выпускает частички в определённой позиции.
    /// </summary>
    /// <param name="position">Позиция, в которой выпускать частички.</param>
    /// <param name="angle">Угол запуска частиц.</param>
    /// <param name="strength">Внешний фактор для изменения количества, времени жизни, скорости и размера частиц.</param>
    public void Emit(Vector3 position, float angle = 0, float strength = 1)
    {
        _transform.position = position;
        // Only the z angle is set; x and y keep their current values.
        _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, _transform.eulerAngles.y, angle);

        // Every call starts from the configured count and the original start values.
        _count = _emissionCount;
        _lifeTime = _origLifeTime;
        _speed = _origSpeed;
        _size = _origSize;

        // Strength is limited to the range 0 to _maxStrength. For example, 21 with a maximum of 5
        // becomes 5, 0.35 stays 0.35, and a negative value becomes 0, which emits nothing when
        // count is affected.
        float usedStrength = Mathf.Clamp(strength, 0, _maxStrength);

        if (_affectCount)
            _count = Mathf.RoundToInt(_count * usedStrength);
        if (_affectLifeTime)
            _lifeTime *= usedStrength;
        if (_affectSpeed)
            _speed *= usedStrength;
        if (_affectSize)
            _size *= usedStrength;

        // These are set before Emit so this burst uses them; they stay on the system until the
        // next call.
        _particle.startLifetime = _lifeTime;
        _particle.startSpeed = _speed;
        _particle.startSize = _size;

        _particle.Emit(_count);
    }
}
