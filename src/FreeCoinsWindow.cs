/*
 * A popup that gives coins for watching a Unity Ads video. Show scales the window in, fades in a
 * dark backdrop and sets the offered amount. The watch button plays an ad, and only a finished
 * view runs GenerateCoins. GenerateCoins adds the coins, counts the display down, hides the window
 * and calls the success callback. The cancel button just hides the window.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class FreeCoinsWindow : MonoBehaviour
{
#pragma warning disable 649

    [SerializeField]
    Button _watchButton;
    [SerializeField]
    Button _cancelButton;

    [SerializeField]
    DynamicText _coinsText;

    [SerializeField]
    Image _black;
    [Space(10)]
    [SerializeField]
    float _showTime = 0.25f;
    [SerializeField]
    GoEaseType _showType = GoEaseType.BackOut;
    [SerializeField]
    float _hideTime = 0.25f;
    [SerializeField]
    GoEaseType _hideType = GoEaseType.ExpoOut;

#pragma warning restore 649

    /// <summary>
    /// The backdrop color from the inspector; its alpha is the value the fades aim for.
    /// </summary>
    Color _blackColor;

    Action _onSuccesAction;

    #region Main

    void Awake()
    {
        _blackColor = _black.color;
        _watchButton.onClick.AddListener(() =>
        {
            // Skipped or failed views give nothing; only ShowResult.Finished pays.
            Advertisement.Show(null, new ShowOptions()
                {
                    resultCallback = (result) =>
                    {
                        if (result == ShowResult.Finished)
                        {
                            StartCoroutine(GenerateCoins());
                        }
                    }
                });
        });
        _cancelButton.onClick.AddListener(Hide);
    }

    void OnDestroy()
    {
        _watchButton.onClick.RemoveAllListeners();
        _cancelButton.onClick.RemoveAllListeners();
    }

    #endregion

    #region Properties

    public bool IsVisible { get; private set; }

    #endregion

    #region Show/hide

    public void Show(Action onSuccesAction)
    {
        // Calls made while the window is open are ignored, so the first callback is kept.
        if (IsVisible)
            return;

        _onSuccesAction = onSuccesAction;

        IsVisible = true;
        _watchButton.interactable = _cancelButton.interactable = true;

        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        Go.to(transform, _showTime, new GoTweenConfig().scale(1).setEaseType(_showType));

        _black.gameObject.SetActive(true);
        _black.color = new Color(_blackColor.r, _blackColor.g, _blackColor.b, 0);
        Go.to(_black, _showTime, new GoTweenConfig().colorProp("color", _blackColor).setEaseType(GoEaseType.Linear));

        // The offer is 250 plus 10 per goal index; index 3 gives 280.
        _coinsText.Clear(250 + App.UserData.GoalIndex.Value * 10);
    }

    public void Hide()
    {
        if (!IsVisible)
            return;

        // Hide does nothing while any tween on the transform is running, including the scale-in,
        // so cancelling during the opening animation has no effect.
        if (Go.tweensWithTarget(transform, false).Count > 0)
            return;

        IsVisible = false;

        // The window and the backdrop are deactivated only when the scale-out ends.
        Go.to(transform, _hideTime, new GoTweenConfig().scale(0).setEaseType(_hideType).onComplete(tween => 
        {
            gameObject.SetActive(false);
            _black.gameObject.SetActive(false);
        }));
        Go.to(_black, _hideTime, new GoTweenConfig().colorProp("color", new Color(_blackColor.r, _blackColor.g, _blackColor.b, 0)).setEaseType(GoEaseType.Linear));
    }

    #endregion

    #region Implementation

    IEnumerator GenerateCoins()
    {
        // Both buttons are locked during the payout, so the ad cannot be watched again and the
        // window cannot be cancelled.
        _watchButton.interactable = _cancelButton.interactable = false;

        yield return new WaitForSeconds(0.5f);

        // The coins are credited first, then the counter animates down to zero.
        Game.Instanse.Coins += _coinsText.Value;
        _coinsText.Value = 0;

        yield return new WaitForSeconds(2);

        Hide();
        if (_onSuccesAction != null)
            _onSuccesAction();
    }

    #endregion
}
