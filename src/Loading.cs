/*
 * Fades a shared loading overlay in, switches scenes, then fades it out. A single instance is made
 * from the Resources prefab on first use and kept across scene loads. While the overlay is
 * visible, new requests are dropped. When the fade-in ends, the code tries to show an ad, records
 * the scene being left, runs the load, tries to load the next ad and starts Hide. Music is turned
 * down during the fade-in and back up during the fade-out.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(CanvasGroup))]
public class Loading : MonoBehaviour
{
    #region Singleton

    static Loading _instance;

    #endregion

#pragma warning disable 649

    [SerializeField]
    float _fadeTime = 0.25f;
    [SerializeField]
    float _hideDelayTime = 0.5f;

#pragma warning restore 649

    CanvasGroup _canvasGroup;

    #region Propetries


    public static bool IsVisible
    {
        get
        {
            // The object stays active until the fade-out ends, so loads requested during the
            // fade-out are ignored too.
            return _instance != null && _instance.gameObject.activeSelf;
        }
    }

    public static float FadeTime
    {
        get
        {
            // Returns 0 until the first load creates the instance.
            return _instance == null ? 0 : _instance._fadeTime;
        }
    }

    public static string PrevSceneName { get; private set; }

    public static int PrevSceneIndex { get; private set; }

    #endregion

    #region Main

    public static void Load(int sceneIndex, Action action = null)
    {
        DoLoad(() => 
        {
            Application.LoadLevel(sceneIndex);
            if (action != null)
                action();
        });
    }

    public static void Load(string sceneName, Action action = null)
    {
        DoLoad(() => 
        {
            Application.LoadLevel(sceneName);
            if (action != null)
                action();
        });
    }

    public static void Hide()
    {
        if (!IsVisible)
            return;

        // Stops any fade still running so the two tweens do not fight over alpha.
        Go.killAllTweensWithTarget(_instance._canvasGroup);
        // Uses unscaled time so the fade also works when the game is paused. The overlay stays for
        // _hideDelayTime before fading, which is 0.5 s and then 0.25 s with the defaults.
        Go.to(_instance._canvasGroup, _instance._fadeTime, new GoTweenConfig().floatProp("alpha", 0).setEaseType(GoEaseType.Linear).setDelay(_instance._hideDelayTime).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onIterationStart(tween => 
        {
            if (MusicManager.IsInited)
                MusicManager.SetMusicVolume(1, _instance._fadeTime);
        }).onComplete(tween =>
        {
            _instance.gameObject.SetActive(false);
        }));
    }

    #endregion

    #region Implementation

    static void DoLoad(Action loadAction)
    {
        if (IsVisible)
            return;

        if (_instance == null)
        {
            // Needs a prefab named "Loading" with this component in a Resources folder.
            _instance = Instantiate(Resources.Load<Loading>("Loading"));
            _instance._canvasGroup = _instance.GetComponent<CanvasGroup>();
            DontDestroyOnLoad(_instance.gameObject);
        }

        Go.killAllTweensWithTarget(_instance._canvasGroup);

        _instance.gameObject.SetActive(true);
        _instance._canvasGroup.alpha = 0;

        Go.to(_instance._canvasGroup, _instance._fadeTime, new GoTweenConfig().floatProp("alpha", 1).setEaseType(GoEaseType.Linear).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete(tween =>
        {
            AdManager.TryToShowInterstitial();

            // Recorded before loadAction, so they describe the scene being left.
            PrevSceneName = Application.loadedLevelName;
            PrevSceneIndex = Application.loadedLevel;

            loadAction();

            AdManager.TryToLoadInterstitial();

            Hide();
        }));

        // Music drops to 20% during the fade-in, and Hide brings it back to full.
        if (MusicManager.IsInited)
            MusicManager.SetMusicVolume(0.2f, _instance._fadeTime);
    }

    #endregion
}
