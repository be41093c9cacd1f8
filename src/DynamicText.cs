/*
 * Shows an integer on a UI Text and animates the shown number toward each new value. Setting Value
 * tweens CurrentValue over ChangeTime and rewrites the text on every update. It can also pulse the
 * scale out and back. Clear sets both numbers at once with no animation. Before Awake, setters
 * only store the number.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(UnityEngine.UI.Text))]
public class DynamicText : MonoBehaviour
{
    public float ChangeTime = 1;
    public GoEaseType EaseType = GoEaseType.ExpoOut;
    public bool IsScaleChange = true;
    public float ScaleChangeTime = 0.5f;
    public float ScaleChangeValue = 1.25f;
    
    bool _inited;
    int _value;
    Text _text;
    Vector3 _originScale;

    void Awake()
    {
        _originScale = transform.localScale;
        _text = GetComponent<Text>();
        _inited = true;
        Clear();
    }

    void OnDestroy()
    {
        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(transform);
    }

    public int Value
    {
        get
        {
            return _value;
        }
        set
        {
            _value = value;
            // _text is still null before Awake, so only the number is kept.
            if (!_inited)
                return;
            // Killing the running tween makes the next count start from the number shown now.
            Go.killAllTweensWithTarget(this);
            Go.to(this, ChangeTime, new GoTweenConfig().intProp("CurrentValue", _value).setEaseType(EaseType).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onUpdate(tween =>
            {
                _text.text = CurrentValue.ToString();
            }));
            if (!IsScaleChange)
                return;
            Go.killAllTweensWithTarget(transform);
            // Two PingPong iterations of ScaleChangeTime × 0.25 each: with the defaults the text
            // grows to 1.25× its original scale in 0.125 s and comes back in another 0.125 s,
            // ignoring time scale.
            Go.to(transform, ScaleChangeTime * 0.25f, new GoTweenConfig().scale(_originScale * ScaleChangeValue).setIterations(2, GoLoopType.PingPong).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        }
    }

    public int CurrentValue { get; set; }

    public void Clear(int value = 0)
    {
        _value = value;
        CurrentValue = _value;
        if (!_inited)
            return;
        _text.text = _value.ToString();
    }
}
