/*
 * Wraps a Unity Button with its own listener lists for click, pointer up, pointer down, enter and
 * exit. The EventSystem calls the IPointer handlers, and each handler runs its list's callbacks
 * only while the Button is interactable. Each handler iterates a snapshot of its list, so
 * callbacks may add or remove listeners during dispatch without breaking the loop. Text and
 * IsEnabled forward to the first child Text and to Button.interactable, and every list is cleared
 * on destroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class MyButton : MonoBehaviour, IPointerClickHandler, IPointerUpHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler
{
    private Button _button;
    /// <summary>
    /// The first Text in this object or its children; reading or setting Text throws
    /// NullReferenceException if none was found.
    /// </summary>
    private Text _text;

    public string Text { get { return _text.text; } set { _text.text = value; } }
    public bool IsEnabled { get { return _button.interactable; } set { _button.interactable = value; } }


    /// <summary>
    /// Plain lists allow the same callback to be added twice, and it then runs twice per event.
    /// </summary>
    private readonly List<UnityEngine.Events.UnityAction> _onClickListeners = new List<UnityEngine.Events.UnityAction>();
    private readonly List<UnityEngine.Events.UnityAction> _onUpListeners = new List<UnityEngine.Events.UnityAction>();
    private readonly List<UnityEngine.Events.UnityAction> _onDownListeners = new List<UnityEngine.Events.UnityAction>();
    private readonly List<UnityEngine.Events.UnityAction> _onEnterListeners = new List<UnityEngine.Events.UnityAction>();
    private readonly List<UnityEngine.Events.UnityAction> _onExitListeners = new List<UnityEngine.Events.UnityAction>();      

    private void Awake()
    {
        _button = GetComponent<Button>();

        _text = GetComponentInChildren<Text>();
    }

    private void OnDestroy()
    {
        RemoveAllListeners();
    }



    public void AddOnClickListener(UnityEngine.Events.UnityAction callback)
    {
        _onClickListeners.Add(callback);
    }

    public void AddOnUpListener(UnityEngine.Events.UnityAction callback)
    {
        _onUpListeners.Add(callback);
    }

    public void AddOnDownListener(UnityEngine.Events.UnityAction callback)
    {
        _onDownListeners.Add(callback);
    }

    public void AddOnEnterListener(UnityEngine.Events.UnityAction callback)
    {
        _onEnterListeners.Add(callback);
    }

    public void AddOnExitListener(UnityEngine.Events.UnityAction callback)
    {
        _onExitListeners.Add(callback);
    }


    /// <summary>
    /// Removes only the first matching entry; a callback that was never added is ignored.
    /// </summary>
    public void RemoveOnClickListeners(UnityEngine.Events.UnityAction callback)
    {
        _onClickListeners.Remove(callback);
    }

    public void RemoveOnUpListeners(UnityEngine.Events.UnityAction callback)
    {
        _onUpListeners.Remove(callback);
    }

    public void RemoveOnDownListeners(UnityEngine.Events.UnityAction callback)
    {
        _onDownListeners.Remove(callback);
    }

    public void RemoveOnEnterListeners(UnityEngine.Events.UnityAction callback)
    {
        _onEnterListeners.Remove(callback);
    }

    public void RemoveOnExitListeners(UnityEngine.Events.UnityAction callback)
    {
        _onExitListeners.Remove(callback);
    }


    public void RemoveOnClickAllListeners()
    {
        _onClickListeners.Clear();
    }

    public void RemoveOnUpAllListeners()
    {
        _onUpListeners.Clear();
    }

    public void RemoveOnDownAllListeners()
    {
        _onDownListeners.Clear();
    }

    public void RemoveOnEnterAllListeners()
    {
        _onEnterListeners.Clear();
    }

    public void RemoveOnExitAllListeners()
    {
        _onExitListeners.Clear();
    }

    /// <summary>
    /// Called from OnDestroy; clears every event type at once.
    /// </summary>
    public void RemoveAllListeners()
    {
        _onClickListeners.Clear();
        _onUpListeners.Clear();
        _onDownListeners.Clear();
        _onEnterListeners.Clear();
        _onExitListeners.Clear();
    }



    public void OnPointerClick(PointerEventData eventData)
    {
        // Ignored while IsEnabled is false, so making the Button non-interactable silences these
        // lists too.
        if (!IsEnabled)
            return;

        // ToArray copies the list first, so a callback that removes itself or adds another does
        // not change this pass; added callbacks run from the next event.
        foreach (var callback in _onClickListeners.ToArray())
        {
            callback();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsEnabled)
            return;

        foreach (var callback in _onUpListeners.ToArray())
        {
            callback();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!IsEnabled)
            return;

        foreach (var callback in _onDownListeners.ToArray())
        {
            callback();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!IsEnabled)
            return;

        foreach (var callback in _onEnterListeners.ToArray())
        {
            callback();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Also suppressed while disabled, so an enter received before disabling may never get a
        // matching exit.
        if (!IsEnabled)
            return;

        foreach (var callback in _onExitListeners.ToArray())
        {
            callback();
        }
    }
}
