// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Chained settings for a GoTween: what to tween, with which ease, delay, iterations and callbacks.
/// </summary>
public class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> properties = new List<AbstractTweenProperty>();
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loopType = GoLoopType.RestartFromBeginning;
    internal GoEaseType easeType = GoEaseType.Linear;
    internal GoUpdateType updateType = GoUpdateType.Update;
    internal bool isFrom;
    internal Action<AbstractGoTween> onCompleteHandler;
    internal Action<AbstractGoTween> onIterationStartHandler;
    internal Action<AbstractGoTween> onUpdateHandler;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new PositionTweenProperty(endValue, isRelative, false));
    }

    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
    }

    public GoTweenConfig scale(float endValue, bool isRelative = false)
    {
        return scale(new Vector3(endValue, endValue, endValue), isRelative);
    }

    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false)
    {
        return addTweenProperty(new EulerAnglesTweenProperty(endValue, isRelative));
    }

    public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1)
    {
        return addTweenProperty(new ShakeTweenProperty(shakeMagnitude, shakeType, frameMod));
    }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
    {
        return addTweenProperty(new IntTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
    {
        return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
    }

    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProperty)
    {
        properties.Add(tweenProperty);
        return this;
    }

    public GoTweenConfig setDelay(float seconds)
    {
        delay = seconds;
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public GoTweenConfig setUpdateType(GoUpdateType updateType)
    {
        this.updateType = updateType;
        return this;
    }

    /// <summary>
    /// How many times the tween runs (-1: without end) and how it loops between runs.
    /// </summary>
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType = GoLoopType.RestartFromBeginning)
    {
        this.iterations = iterations;
        this.loopType = loopType;
        return this;
    }

    public GoTweenConfig setIsFrom()
    {
        isFrom = true;
        return this;
    }

    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
    {
        onCompleteHandler = onComplete;
        return this;
    }

    public GoTweenConfig onIterationStart(Action<AbstractGoTween> onIterationStart)
    {
        onIterationStartHandler = onIterationStart;
        return this;
    }

    public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
    {
        onUpdateHandler = onUpdate;
        return this;
    }
}
