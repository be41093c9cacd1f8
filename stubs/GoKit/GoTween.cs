// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System;
using System.Collections.Generic;

/// <summary>
/// Tweens the configured properties of one target over a duration, after an optional delay,
/// for one or more iterations (restarting or ping-ponging). A "from" tween starts at the given
/// values and goes to the current ones. Start values are read when the delay has passed.
/// </summary>
public class GoTween : AbstractGoTween
{
    readonly List<AbstractTweenProperty> _properties;
    readonly int _iterations;
    readonly GoLoopType _loopType;
    readonly GoEaseType _easeType;
    readonly bool _isFrom;
    readonly Action<AbstractGoTween> _onIterationStart;
    readonly Action<AbstractGoTween> _onUpdate;

    float _delayLeft;
    bool _begun;
    int _iteration;
    float _iterationTime;

    public GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        _properties = new List<AbstractTweenProperty>(config.properties);
        _delayLeft = config.delay;
        _iterations = config.iterations;
        _loopType = config.loopType;
        _easeType = config.easeType;
        _isFrom = config.isFrom;
        _onComplete = config.onCompleteHandler;
        _onIterationStart = config.onIterationStartHandler;
        _onUpdate = config.onUpdateHandler;
        updateType = config.updateType;
        state = GoTweenState.Running;
    }

    public object target { get; private set; }

    public float duration { get; private set; }

    internal int propertyCount
    {
        get { return _properties.Count; }
    }

    internal override bool isTargetDestroyed()
    {
        if (ReferenceEquals(target, null))
            return true;

        var unityObject = target as UnityEngine.Object;
        if (ReferenceEquals(unityObject, null))
            return false;

        var component = unityObject as UnityEngine.Component;
        return unityObject == null || (component != null && component.gameObject == null);
    }

    /// <summary>
    /// Removes the properties that the other tween also drives; true when any went.
    /// </summary>
    internal bool removeMatchingProperties(GoTween other)
    {
        return _properties.RemoveAll(p => other._properties.Exists(o => o.key == p.key)) > 0;
    }

    internal override float advance(float deltaTime)
    {
        if (_delayLeft > 0f)
        {
            _delayLeft -= deltaTime;
            if (_delayLeft > 0f)
                return -1f;
            deltaTime = -_delayLeft;
            _delayLeft = 0f;
        }

        if (!_begun)
        {
            begin();
            if (_onIterationStart != null)
                _onIterationStart(this);
            if (state != GoTweenState.Running)
                return -1f;
        }

        _iterationTime += deltaTime;
        while (true)
        {
            if (_iterationTime < duration)
            {
                applyAt(_iterationTime / duration);
                if (_onUpdate != null)
                    _onUpdate(this);
                return -1f;
            }

            applyAt(1f);
            _iteration++;
            _iterationTime = duration > 0f ? _iterationTime - duration : _iterationTime;

            if (_iterations >= 0 && _iteration >= _iterations)
            {
                if (_onUpdate != null)
                    _onUpdate(this);
                finish();
                return _iterationTime;
            }

            if (duration <= 0f)
            {
                // an endless tween of no length takes one iteration a step
                if (_onUpdate != null)
                    _onUpdate(this);
                return -1f;
            }

            if (_onIterationStart != null)
                _onIterationStart(this);
            if (state != GoTweenState.Running)
                return -1f;
        }
    }

    void begin()
    {
        _begun = true;
        _delayLeft = 0f;

        foreach (var property in _properties)
            property.prepare(target, _isFrom);
    }

    void applyAt(float position)
    {
        var backward = _loopType == GoLoopType.PingPong && _iteration % 2 == 1;
        applyEased(backward ? 1f - position : position);
    }

    void applyEased(float time)
    {
        var value = GoEase.ease(_easeType, time);
        foreach (var property in _properties)
            property.apply(value);
    }
}
