// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System.Collections.Generic;

/// <summary>
/// Runs tweens and delays one after another on scaled time; destroyed tweens are skipped.
/// </summary>
public class GoTweenChain : AbstractGoTween
{
    class Item
    {
        public AbstractGoTween tween;
        public float delayLeft;
        public bool started;
    }

    readonly List<Item> _items = new List<Item>();
    int _index;

    public GoTweenChain()
    {
        state = GoTweenState.Paused;
    }

    internal GoTween currentTween
    {
        get
        {
            if (_index >= _items.Count || !_items[_index].started)
                return null;
            return _items[_index].tween as GoTween;
        }
    }

    public GoTweenChain append(AbstractGoTween tween)
    {
        _items.Add(new Item { tween = tween });
        return this;
    }

    public GoTweenChain appendDelay(float delay)
    {
        _items.Add(new Item { delayLeft = delay });
        return this;
    }

    public void setOnCompleteHandler(System.Action<AbstractGoTween> onComplete)
    {
        _onComplete = onComplete;
    }

    internal void addTweensWithTarget(object target, List<GoTween> result)
    {
        foreach (var item in _items)
        {
            var tween = item.tween as GoTween;
            if (tween != null && tween.isAlive && ReferenceEquals(tween.target, target))
                result.Add(tween);
            else if (item.tween is GoTweenChain chain && chain.isAlive)
                chain.addTweensWithTarget(target, result);
        }
    }

    internal override float advance(float deltaTime)
    {
        while (_index < _items.Count)
        {
            var item = _items[_index];
            if (item.tween == null)
            {
                item.delayLeft -= deltaTime;
                if (item.delayLeft > 0f)
                    return -1f;
                deltaTime = -item.delayLeft;
                _index++;
                continue;
            }

            var tween = item.tween;
            if (!tween.isAlive || tween.isTargetDestroyed())
            {
                tween.state = GoTweenState.Destroyed;
                _index++;
                continue;
            }

            if (!item.started)
            {
                item.started = true;
                tween.state = GoTweenState.Running;
                var goTween = tween as GoTween;
                if (goTween != null)
                    Go.applyDuplicateRule(goTween);
            }

            var left = tween.advance(deltaTime);
            if (state != GoTweenState.Running || left < 0f)
                return -1f;

            deltaTime = left;
            _index++;
        }

        finish();
        return deltaTime;
    }
}
