// Stand-in for the GoKit tween library (outside code): a small working replacement written from this game's callers.
using System;

/// <summary>
/// The base of tweens and chains; completion callbacks receive it.
/// </summary>
public abstract class AbstractGoTween
{
    public bool autoRemoveOnComplete = true;

    protected Action<AbstractGoTween> _onComplete;

    public GoTweenState state { get; internal set; }

    public GoUpdateType updateType { get; protected set; }

    internal bool isAlive
    {
        get { return state == GoTweenState.Running || state == GoTweenState.Paused; }
    }

    public void play()
    {
        if (state == GoTweenState.Destroyed)
            return;

        state = GoTweenState.Running;
        Go.addTween(this);
    }

    public void destroy()
    {
        state = GoTweenState.Destroyed;
        Go.removeTween(this);
    }

    /// <summary>
    /// Moves time on; returns the time left over when it completed in this step, else -1.
    /// </summary>
    internal abstract float advance(float deltaTime);

    internal virtual bool isTargetDestroyed()
    {
        return false;
    }

    protected void finish()
    {
        state = GoTweenState.Complete;
        if (autoRemoveOnComplete)
            Go.removeTween(this);

        if (_onComplete != null)
            _onComplete(this);
    }
}
