/*
 * Keeps one menu screen visible at a time, plus a most-recent-first history of the screens shown.
 * Show<T> finds the serialized screen whose exact type is T, hides the current one, shows the new
 * one and pushes it onto the history. ShowPrevious, wired to the back button, pops that history.
 * After each switch CheckForBackground fades a dimming sprite and slides the back button in or out
 * according to the new screen's IsShowBackground. Other scripts reach it through the static
 * Instanse set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuScreensManager : MonoBehaviour
{
    public static MenuScreensManager Instanse { get; private set; }


    private BaseMenuScreen _current;

    [SerializeField]
    private SpriteRenderer _whiteBack;
    [SerializeField]
    private Button _backButton;
    /// <summary>
    /// Captured in Start before the button is moved 500 units right. The show tween returns it
    /// here, and the hide tween sends it back out.
    /// </summary>
    private Vector3 _backButtonPosition;
    [SerializeField]
    private BaseMenuScreen[] _screens;

    private List<BaseMenuScreen> _history = new List<BaseMenuScreen>();
    [SerializeField]
    private float _showTime = 0.5f;
    [SerializeField, Range(0, 1)]
    private float _backAlpha = 0.8f;
    
    private void Awake()
    {
        Instanse = this;

        _backButton.gameObject.SetActive(false);
        _backButton.onClick.AddListener(ShowPrevious);

        // Every screen starts inactive until one is shown.
        for (int i = 0; i < _screens.Length; i++)
        {
            _screens[i].gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        _backButtonPosition = _backButton.transform.position;
        _backButton.transform.position = _backButtonPosition + Vector3.right * 500;
    }

    private void OnDestroy()
    {
        _backButton.onClick.RemoveAllListeners();
    }


    public void Show<T>()
        where T : BaseMenuScreen
    {
        BaseMenuScreen screen = null;


        for (int i = 0; i < _screens.Length; i++)
        {
            // Exact type match: a subclass of T does not count, and the first match wins.
            if (_screens[i].GetType() != typeof(T))
                continue;

            screen = _screens[i];
            break;
        }


        // An unknown type, or the screen already visible, is ignored, so repeated taps do not
        // stack duplicates in the history.
        if (screen == null || screen == _current)
            return;

        if (_current != null)
        {
            _current.Hide(_showTime);
        }

        _current = screen;
        _current.Show(_showTime);

        CheckForBackground(_current);

        // Index 0 of _history is always the current screen, both here and after ShowPrevious.
        _history.Insert(0, _current); 
    }

    public void ShowPrevious()
    {
        // The last remaining entry is the first screen shown, so back never goes past it.
        if (_history.Count <= 1)
            return;

        _history.RemoveAt(0);

        if (_current != null)
        {
            _current.Hide(_showTime);
        }

        _current = _history[0];
        _current.Show(_showTime);

        CheckForBackground(_current);
    }

    private void CheckForBackground(BaseMenuScreen screen)
    {
        // Killing running tweens first stops an unfinished fade or slide from fighting the new one
        // when screens switch quickly.
        Go.killAllTweensWithTarget(_whiteBack);
        Go.killAllTweensWithTarget(_backButton.transform);

        if (screen.IsShowBackground)
        {
            _whiteBack.gameObject.SetActive(true);
            Go.to(_whiteBack, _showTime, new GoTweenConfig().colorProp("color", new Color(_whiteBack.color.r, _whiteBack.color.g, _whiteBack.color.b, _backAlpha)).setEaseType(GoEaseType.CubicOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));

            _backButton.gameObject.SetActive(true);
            Go.to(_backButton.transform, _showTime, new GoTweenConfig().position(_backButtonPosition).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
        }
        else if (!screen.IsShowBackground && _whiteBack.gameObject.activeSelf)
        {            
            // This branch runs only while the backdrop is active, so two screens in a row without
            // a background do not replay it. The sprite and button are deactivated only after
            // their tweens complete.
            Go.to(_whiteBack, _showTime, new GoTweenConfig().colorProp("color", new Color(_whiteBack.color.r, _whiteBack.color.g, _whiteBack.color.b, 0)).setEaseType(GoEaseType.CubicOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete(tween => _whiteBack.gameObject.SetActive(false)));

            Go.to(_backButton.transform, _showTime, new GoTweenConfig().position(_backButtonPosition + Vector3.right * 500).setEaseType(GoEaseType.BackOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).onComplete(tween => _backButton.gameObject.SetActive(false)));
        }
    }
}
