/*
 * A pooled popup list for choosing props, vehicles or dolls. Init records the resting position and
 * backdrop colour, creates a fixed number of ScrollElement instances under the content, wires the
 * close button and deactivates the window, and it has to run before Show. Show fills the pool from
 * the App name, price and purchase tables for the chosen type, then grows the window from a
 * caller-given point while fading the black backdrop in; Hide reverses this. Element clicks come
 * back through PerformElementClick and are raised as ElementClick with the current type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window : MonoBehaviour, IClickPerformable
{
    public event Action<WindowType, ScrollElement> ElementClick;

    [SerializeField]
    private ScrollElement _scrolEementPrefab;
    [SerializeField]
    private Image _headerPanel;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Button _closeButton;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private Image _black;

    [SerializeField, Space(10)]
    private float _showTime = 0.25f;
    [SerializeField]
    GoEaseType _showType = GoEaseType.BackOut;

    [SerializeField]
    private float _hideTime = 0.25f;
    [SerializeField]
    GoEaseType _hideType = GoEaseType.ExpoOut;

    private Vector3 _startPosition;
    /// <summary>
    /// The point the window grows from on Show and shrinks back to on Hide.
    /// </summary>
    private Vector2 _initPosition;

    /// <summary>
    /// The backdrop colour with its full alpha; the fades run between alpha 0 and this.
    /// </summary>
    private Color _blackColor;

    private List<ScrollElement> _elements;

    private WindowType _type;

    #region Unity methods

    private void OnDestroy()
    {
        _closeButton.onClick.RemoveAllListeners();
    }

    #endregion

    #region Public methods

    /// <summary>
    /// maxElementsCount caps the list, so with the default 20 and 25 props only the first 20 ever
    /// appear.
    /// </summary>
    public void Init(int maxElementsCount = 20)
    {
        _startPosition = GetComponent<RectTransform>().position;
        _blackColor = _black.color;

        _closeButton.onClick.AddListener(Hide);

        // init scroll
        _elements = new List<ScrollElement>();
        for (int i = 0; i < maxElementsCount; i++)
        {
            ScrollElement scrollElement = Instantiate(_scrolEementPrefab);
            _elements.Add(scrollElement);
            scrollElement.RectTransform.SetParent(_content);
            // Scale is reset after reparenting so each item keeps unit scale inside the content.
            scrollElement.RectTransform.localScale = Vector3.one;
        }

        // hide
        gameObject.SetActive(false);
    }

    public bool IsVisible { get; private set; }

    /// <summary>
    /// Showing the window.
    /// </summary>
    public void Show(WindowType type, Vector2 initPosition)
    {
        // Show is ignored while the window is already visible.
        if (IsVisible)
            return;

        switch(type)
        {
            case WindowType.Props:
                _headerPanel.color = new Color(0.4f, 0.4f, 0.2f);
                _title.text = SimpleLocalization.Models.Sl.GetValue("PROPS SELECT");
                for (int i = 0; i < _elements.Count; i++)
                {
                    // Element i shows the name and price at index i; it is marked affordable when
                    // the coins reach the price, and pooled elements beyond the list are hidden.
                    if (i < App.PropNames.Count)
                    {
                        _elements[i].gameObject.SetActive(true);

                        var name = App.PropNames[i];
                        _elements[i].Init(this,
                            Resources.Load<Sprite>("PropIcons/" + name),
                            name,
                            App.PropPrices[i],
                            App.UserData.GetItemBuyStatus(name),
                            (App.UserData.Coins.Value >= App.PropPrices[i]));
                    }
                    else
                        _elements[i].gameObject.SetActive(false);
                }
                break;
            case WindowType.Vehicles:
                _headerPanel.color = new Color(0.2f, 0.4f, 0.2f);
                _title.text = SimpleLocalization.Models.Sl.GetValue("VEHICLE SELECT");
                for (int i = 0; i < _elements.Count; i++)
                {
                    if (i < App.VehicleNames.Count)
                    {
                        _elements[i].gameObject.SetActive(true);

                        var name = App.VehicleNames[i];
                        _elements[i].Init(this,
                            Resources.Load<Sprite>("VehicleIcons/" + name),
                            name,
                            App.VehiclePrices[i],
                            App.UserData.GetItemBuyStatus(name),
                            (App.UserData.Coins.Value >= App.VehiclePrices[i]));
                    }
                    else
                        _elements[i].gameObject.SetActive(false);
                }
                break;
            case WindowType.Doll:
                _headerPanel.color = new Color(0.2f, 0.4f, 0.4f);
                _title.text = SimpleLocalization.Models.Sl.GetValue("CHARACTER SELECT");
                for (int i = 0; i < _elements.Count; i++)
                {
                    if (i < App.DollNames.Count)
                    {
                        _elements[i].gameObject.SetActive(true);

                        var name = App.DollNames[i];
                        _elements[i].Init(this,
                            Resources.Load<Sprite>("DollIcons/" + name),
                            name,
                            App.DollPrices[i],
                            App.UserData.GetItemBuyStatus(name),
                            (App.UserData.Coins.Value >= App.DollPrices[i]));
                    }
                    else
                        _elements[i].gameObject.SetActive(false);
                }
                break;
        }

        IsVisible = true;
        _type = type;
        _initPosition = initPosition;

        gameObject.SetActive(true);
        // Position and scale are reset first so the from-tween ends at the resting layout,
        // starting from _initPosition at scale 0.
        GetComponent<RectTransform>().position = _startPosition;
        transform.localScale = Vector3.one;
        Go.from(transform, _showTime, new GoTweenConfig().position(_initPosition).scale(0).setEaseType(_showType)
            .onUpdate(tween =>
                {
                    // Keeps the list still and scrolled to the top while the window opens.
                    _scrollRect.StopMovement();
                    _scrollRect.verticalScrollbar.value = 1;
                }
            )
        );

        // black transparency animation
        _black.gameObject.SetActive(true);
        // The backdrop starts fully transparent and fades to its stored colour.
        _black.color = new Color(_blackColor.r, _blackColor.g, _blackColor.b, 0);
        Go.to(_black, _showTime, new GoTweenConfig().colorProp("color", _blackColor).setEaseType(GoEaseType.Linear));
    }

    /// <summary>
    /// Hide the window.
    /// </summary>
    public void Hide()
    {
        // Close is ignored while the open animation or any other tween on the window is still
        // running.
        if (!IsVisible || Go.tweensWithTarget(transform).Count > 0)
            return;

        IsVisible = false;
        // The window and backdrop are deactivated only once the shrink finishes.
        Go.to(transform, _hideTime, new GoTweenConfig().position(_initPosition).scale(0).setEaseType(_hideType)
            .onComplete(tween =>
                {
                    gameObject.SetActive(false);
                    _black.gameObject.SetActive(false);
                }
            )
        );
        
        Go.to(_black, _hideTime, new GoTweenConfig().colorProp("color", new Color(_blackColor.r, _blackColor.g, _blackColor.b, 0)).setEaseType(GoEaseType.Linear));
    }

    public void PerformElementClick(ScrollElement element)
    {
        // With no subscribers the click is dropped.
        if (ElementClick != null)
            ElementClick(_type, element);
    }

    #endregion
}
