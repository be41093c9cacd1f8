// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Entry point: starts tweens, finds and kills them by target, and holds the global settings.
/// A hidden updater object, made on first use and kept across scene loads, advances them.
/// </summary>
public static class Go
{
    public static GoDuplicatePropertyRuleType duplicatePropertyRule = GoDuplicatePropertyRuleType.None;
    public static GoLogLevel logLevel = GoLogLevel.Warn;

    static readonly List<AbstractGoTween> _tweens = new List<AbstractGoTween>();
    static GoUpdater _updater;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    public static GoTween from(object target, float duration, GoTweenConfig config)
    {
        config.setIsFrom();
        return to(target, duration, config);
    }

    public static void addTween(AbstractGoTween tween)
    {
        if (tween == null || _tweens.Contains(tween))
            return;

        ensureUpdater();

        var goTween = tween as GoTween;
        if (goTween != null)
            applyDuplicateRule(goTween);

        _tweens.Add(tween);
    }

    public static bool removeTween(AbstractGoTween tween)
    {
        return _tweens.Remove(tween);
    }

    /// <summary>
    /// Running or paused tweens on the target; with traverseCollections also those inside chains.
    /// </summary>
    public static List<GoTween> tweensWithTarget(object target, bool traverseCollections = false)
    {
        var result = new List<GoTween>();
        foreach (var item in _tweens)
        {
            var tween = item as GoTween;
            if (tween != null)
            {
                if (tween.isAlive && ReferenceEquals(tween.target, target))
                    result.Add(tween);
            }
            else if (traverseCollections && item.isAlive)
            {
                var chain = item as GoTweenChain;
                if (chain != null)
                    chain.addTweensWithTarget(target, result);
            }
        }
        return result;
    }

    /// <summary>
    /// Destroys every tween on the target, also those waiting inside chains (the chain skips them).
    /// </summary>
    public static void killAllTweensWithTarget(object target)
    {
        foreach (var item in _tweens.ToArray())
        {
            var tween = item as GoTween;
            if (tween != null)
            {
                if (ReferenceEquals(tween.target, target))
                    tween.destroy();
            }
            else
            {
                var chain = item as GoTweenChain;
                if (chain != null)
                {
                    var found = new List<GoTween>();
                    chain.addTweensWithTarget(target, found);
                    foreach (var child in found)
                        child.destroy();
                }
            }
        }
    }

    /// <summary>
    /// Applies the duplicate-property rule for a tween that starts on a target: with
    /// RemoveRunningProperty the other tweens on that target lose the same properties (a free
    /// tween left with none is destroyed); with DontAddCurrentProperty the new tween loses them.
    /// </summary>
    internal static void applyDuplicateRule(GoTween newTween)
    {
        if (duplicatePropertyRule == GoDuplicatePropertyRuleType.None)
            return;

        var others = new List<GoTween>();
        foreach (var item in _tweens)
        {
            var tween = item as GoTween;
            if (tween == null)
            {
                var chain = item as GoTweenChain;
                if (chain != null && chain.isAlive)
                    tween = chain.currentTween;
            }
            if (tween != null && tween != newTween && tween.isAlive && ReferenceEquals(tween.target, newTween.target))
                others.Add(tween);
        }

        foreach (var other in others)
        {
            if (duplicatePropertyRule == GoDuplicatePropertyRuleType.RemoveRunningProperty)
            {
                if (other.removeMatchingProperties(newTween) && other.propertyCount == 0 && _tweens.Contains(other))
                    other.destroy();
            }
            else
            {
                newTween.removeMatchingProperties(other);
            }
        }
    }

    internal static void log(string message)
    {
        if (logLevel != GoLogLevel.None && logLevel <= GoLogLevel.Warn)
            Debug.LogWarning("[Go] " + message);
    }

    internal static void update(bool late)
    {
        if (_tweens.Count == 0)
            return;

        foreach (var tween in _tweens.ToArray())
        {
            if (tween.state != GoTweenState.Running || (tween.updateType == GoUpdateType.LateUpdate) != late)
                continue;

            if (tween.isTargetDestroyed())
            {
                tween.destroy();
                continue;
            }

            var deltaTime = tween.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            try
            {
                tween.advance(deltaTime);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }

    static void ensureUpdater()
    {
        if (_updater != null && _updater.gameObject != null)
            return;

        var gameObject = new GameObject("GoUpdater");
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        _updater = gameObject.AddComponent<GoUpdater>();
    }
}

/// <summary>
/// The hidden updater: advances the tweens every frame (fixed-update tweens go with the scaled ones).
/// </summary>
public class GoUpdater : MonoBehaviour
{
    void Update()
    {
        Go.update(false);
    }

    void LateUpdate()
    {
        Go.update(true);
    }
}
