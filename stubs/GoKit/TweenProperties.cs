// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One tweened value of a target. prepare reads the start (and end) values when the tween
/// begins; apply writes the value for an eased time (0 = start, 1 = end, beyond for overshoot).
/// </summary>
public abstract class AbstractTweenProperty : IGenericProperty
{
    protected AbstractTweenProperty(string propertyName)
    {
        this.propertyName = propertyName;
        key = propertyName;
    }

    public string propertyName { get; private set; }

    /// <summary>
    /// Properties with the same key drive the same value (for the duplicate-property rule).
    /// </summary>
    internal string key { get; set; }

    internal abstract void prepare(object target, bool isFrom);

    internal abstract void apply(float time);

    protected static Transform transformOf(object target)
    {
        var component = target as Component;
        if (component != null)
            return component.transform;

        var gameObject = target as GameObject;
        if (gameObject != null)
            return gameObject.transform;

        Go.log("'" + target + "' has no transform to tween");
        return null;
    }

    protected static Vector3 lerp(Vector3 start, Vector3 end, float time)
    {
        return start + (end - start) * time;
    }
}

/// <summary>
/// A Vector3 of the target's transform, absolute or relative to its value at the start.
/// </summary>
internal abstract class TransformTweenProperty : AbstractTweenProperty
{
    readonly Vector3 _value;
    readonly bool _isRelative;
    Vector3 _start;
    Vector3 _end;
    protected Transform _transform;

    protected TransformTweenProperty(string propertyName, Vector3 value, bool isRelative) : base(propertyName)
    {
        _value = value;
        _isRelative = isRelative;
    }

    protected abstract Vector3 read();

    protected abstract void write(Vector3 value);

    internal override void prepare(object target, bool isFrom)
    {
        _transform = transformOf(target);
        if (_transform == null)
            return;

        var current = read();
        var given = _isRelative ? current + _value : _value;
        _start = isFrom ? given : current;
        _end = isFrom ? current : given;
    }

    internal override void apply(float time)
    {
        if (_transform != null)
            write(lerp(_start, _end, time));
    }
}

internal class PositionTweenProperty : TransformTweenProperty
{
    readonly bool _useLocalPosition;

    public PositionTweenProperty(Vector3 value, bool isRelative, bool useLocalPosition)
        : base(useLocalPosition ? "localPosition" : "position", value, isRelative)
    {
        _useLocalPosition = useLocalPosition;
        key = "position";
    }

    protected override Vector3 read()
    {
        return _useLocalPosition ? _transform.localPosition : _transform.position;
    }

    protected override void write(Vector3 value)
    {
        if (_useLocalPosition)
            _transform.localPosition = value;
        else
            _transform.position = value;
    }
}

internal class ScaleTweenProperty : TransformTweenProperty
{
    public ScaleTweenProperty(Vector3 value, bool isRelative) : base("scale", value, isRelative)
    {
    }

    protected override Vector3 read()
    {
        return _transform.localScale;
    }

    protected override void write(Vector3 value)
    {
        _transform.localScale = value;
    }
}

internal class EulerAnglesTweenProperty : TransformTweenProperty
{
    public EulerAnglesTweenProperty(Vector3 value, bool isRelative) : base("eulerAngles", value, isRelative)
    {
    }

    protected override Vector3 read()
    {
        return _transform.eulerAngles;
    }

    protected override void write(Vector3 value)
    {
        _transform.eulerAngles = value;
    }
}

/// <summary>
/// Shakes the local position, scale and/or euler angles by a random offset within the magnitude
/// that fades out as the eased time goes to 1; a new offset every frameMod steps. The offsets
/// are added to what the transform holds, so other movers keep working.
/// </summary>
internal class ShakeTweenProperty : AbstractTweenProperty
{
    /// <summary>
    /// Seeded with 1, so in this stub the shake offsets follow the same sequence on every run of
    /// the game. GoKit draws them from UnityEngine.Random, whose sequence differs from run to run
    /// unless the game seeds it.
    /// </summary>
    static readonly System.Random _random = new System.Random(1);

    readonly Vector3 _magnitude;
    readonly GoShakeType _shakeType;
    readonly int _frameMod;
    Transform _transform;
    int _step;
    Vector3 _positionOffset;
    Vector3 _scaleOffset;
    Vector3 _eulersOffset;

    public ShakeTweenProperty(Vector3 magnitude, GoShakeType shakeType, int frameMod) : base("shake")
    {
        _magnitude = magnitude;
        _shakeType = shakeType;
        _frameMod = Math.Max(1, frameMod);
    }

    internal override void prepare(object target, bool isFrom)
    {
        _transform = transformOf(target);
        _step = 0;
        _positionOffset = _scaleOffset = _eulersOffset = Vector3.zero;
    }

    internal override void apply(float time)
    {
        if (_transform == null)
            return;

        var strength = Mathf.Clamp01(1f - time);
        _step++;
        if (strength > 0f && (_step - 1) % _frameMod != 0)
            return;

        if ((_shakeType & GoShakeType.Position) != 0)
        {
            var offset = randomOffset(strength);
            _transform.localPosition = _transform.localPosition - _positionOffset + offset;
            _positionOffset = offset;
        }
        if ((_shakeType & GoShakeType.Scale) != 0)
        {
            var offset = randomOffset(strength);
            _transform.localScale = _transform.localScale - _scaleOffset + offset;
            _scaleOffset = offset;
        }
        if ((_shakeType & GoShakeType.Eulers) != 0)
        {
            var offset = randomOffset(strength);
            _transform.localEulerAngles = _transform.localEulerAngles - _eulersOffset + offset;
            _eulersOffset = offset;
        }
    }

    Vector3 randomOffset(float strength)
    {
        return new Vector3(
            _magnitude.x * strength * (float)(_random.NextDouble() * 2.0 - 1.0),
            _magnitude.y * strength * (float)(_random.NextDouble() * 2.0 - 1.0),
            _magnitude.z * strength * (float)(_random.NextDouble() * 2.0 - 1.0));
    }
}

/// <summary>
/// A public property or field of the target, found by name.
/// </summary>
public abstract class MemberTweenProperty : AbstractTweenProperty
{
    PropertyInfo _property;
    FieldInfo _field;
    protected object _target;

    protected MemberTweenProperty(string propertyName) : base(propertyName)
    {
    }

    protected Type memberType
    {
        get { return _property != null ? _property.PropertyType : _field.FieldType; }
    }

    /// <summary>
    /// Finds the member on the target; false (and a log line) when it has none.
    /// </summary>
    protected bool bind(object target)
    {
        _target = target;
        _property = null;
        _field = null;
        for (var type = target == null ? null : target.GetType(); type != null; type = type.BaseType)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            var property = type.GetProperty(propertyName, flags);
            if (property != null && property.GetGetMethod() != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
            {
                _property = property;
                return true;
            }
            var field = type.GetField(propertyName, flags);
            if (field != null && !field.IsInitOnly)
            {
                _field = field;
                return true;
            }
        }
        Go.log("'" + target + "' has no public property or field '" + propertyName + "' to tween");
        return false;
    }

    protected bool isBound
    {
        get { return _property != null || _field != null; }
    }

    protected object read()
    {
        return _property != null ? _property.GetValue(_target, null) : _field.GetValue(_target);
    }

    protected void write(object value)
    {
        if (value.GetType() != memberType)
            value = Convert.ChangeType(value, memberType);

        if (_property != null)
            _property.SetValue(_target, value, null);
        else
            _field.SetValue(_target, value);
    }
}

internal class FloatTweenProperty : MemberTweenProperty
{
    readonly float _value;
    readonly bool _isRelative;
    float _start;
    float _end;

    public FloatTweenProperty(string propertyName, float value, bool isRelative) : base(propertyName)
    {
        _value = value;
        _isRelative = isRelative;
    }

    internal override void prepare(object target, bool isFrom)
    {
        if (!bind(target))
            return;

        var current = Convert.ToSingle(read());
        var given = _isRelative ? current + _value : _value;
        _start = isFrom ? given : current;
        _end = isFrom ? current : given;
    }

    internal override void apply(float time)
    {
        if (isBound)
            write(_start + (_end - _start) * time);
    }
}

internal class IntTweenProperty : MemberTweenProperty
{
    readonly int _value;
    readonly bool _isRelative;
    int _start;
    int _end;

    public IntTweenProperty(string propertyName, int value, bool isRelative) : base(propertyName)
    {
        _value = value;
        _isRelative = isRelative;
    }

    internal override void prepare(object target, bool isFrom)
    {
        if (!bind(target))
            return;

        var current = Convert.ToInt32(read());
        var given = _isRelative ? current + _value : _value;
        _start = isFrom ? given : current;
        _end = isFrom ? current : given;
    }

    internal override void apply(float time)
    {
        if (isBound)
            write((int)Math.Round(_start + (_end - _start) * (double)time));
    }
}

/// <summary>
/// A Color property or field of the target (such as "color"), absolute or relative.
/// </summary>
public class ColorTweenProperty : MemberTweenProperty
{
    readonly Color _value;
    readonly bool _isRelative;
    Color _start;
    Color _end;

    public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName)
    {
        _value = endValue;
        _isRelative = isRelative;
    }

    internal override void prepare(object target, bool isFrom)
    {
        if (!bind(target))
            return;

        var current = (Color)read();
        var given = _isRelative
            ? new Color(current.r + _value.r, current.g + _value.g, current.b + _value.b, current.a + _value.a)
            : _value;
        _start = isFrom ? given : current;
        _end = isFrom ? current : given;
    }

    internal override void apply(float time)
    {
        if (!isBound)
            return;

        write(new Color(
            _start.r + (_end.r - _start.r) * time,
            _start.g + (_end.g - _start.g) * time,
            _start.b + (_end.b - _start.b) * time,
            _start.a + (_end.a - _start.a) * time));
    }
}
