/*
 * Shows a floating score label that fades and scales in, holds, fades out and then destroys its
 * text object. Init sets the text alpha to 0, chains a linear fade-in, a delay of duration seconds
 * and a linear fade-out, and separately scales the text from half size to full with a BackOut ease
 * over the fade-in time. OnDestroy kills tweens on the text and its transform.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ScoreElement : MonoBehaviour
{
    [SerializeField]
    private Text _text;

    private RectTransform _rectTransform;

    #region Unity methods

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    private void OnDestroy()
    {
        // The fade-out may already have destroyed the text object.
        if (_text == null)
            return;

        Go.killAllTweensWithTarget(_text.transform);
        Go.killAllTweensWithTarget(_text);
    }

    #endregion

    #region Public methods

    public RectTransform RectTransform
    {
        get
        {
            return _rectTransform;
        }
    }

    public void Init(string desc, float fadeInTime, float duration, float fadeOutTime)
    {
        _text.text = desc;

        Color shownColor = _text.color;
        // shownColor keeps the original alpha; startColor is the same colour fully transparent.
        Color startColor = shownColor;
        startColor.a = 0;
        _text.color = startColor;

        var fadeInTween = new GoTween(_text, fadeInTime, new GoTweenConfig().colorProp("color", shownColor).setEaseType(GoEaseType.Linear));
        // Destroys the text's GameObject, not this element.
        var fadeOutTween = new GoTween(_text, fadeOutTime, new GoTweenConfig().colorProp("color", startColor).setEaseType(GoEaseType.Linear).onComplete((tween) => Destroy(_text.gameObject)));
        fadeInTween.autoRemoveOnComplete = fadeOutTween.autoRemoveOnComplete = true;
        new GoTweenChain().append(fadeInTween).appendDelay(duration).append(fadeOutTween).play();

        _text.transform.localScale = Vector3.one * 0.5f;
        Go.to(_text.transform, fadeInTime, new GoTweenConfig().scale(1).setEaseType(GoEaseType.BackOut));
    }

    #endregion
}
