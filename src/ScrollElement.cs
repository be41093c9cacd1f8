/*
 * A clickable list entry that shows an icon, a localized upper-case title and a price, with a lock
 * overlay while the item is not bought. Init fills it and ties the owner, and every button click
 * is forwarded to that owner, so Init must run before the first click. IsEnoughMoney only recolors
 * the price, while IsLocked works out whether the button can be clicked from both flags. While an
 * entry is locked but affordable, IsLocked runs an endless wobble on the lock icon.
 */
using SimpleLocalization.Models;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ScrollElement : MonoBehaviour
{
	[SerializeField]
	private Image _image;

	[SerializeField]
	private Text _text;

	[SerializeField]
	private GameObject _lock;

	[SerializeField]
	private Image _lockImage;

	[SerializeField]
	private Text _buyPrice;


	[SerializeField]
	private Color _canBuyColor = Color.green;

	/// <summary>
	/// Captured in Awake before any IsEnoughMoney set, and restored whenever money runs short.
	/// </summary>
	private Color _originPriceColor;

	private bool _enoughMoney = false;


	public Button Button { get; private set; }

	public RectTransform RectTransform { get; private set; }

	public string Name { get; private set; }


	public string Text
	{
		get { return _text.text; }
	}

	public int Price { get; private set; }

	public bool IsLocked
	{
		get { return _lock.activeSelf; }

		set
		{
			_lock.SetActive(value);
			// An unlocked entry is always clickable, and a locked one only when it is affordable.
			Button.interactable = !IsLocked || IsEnoughMoney;

			// Resetting the transform and killing earlier tweens keeps repeated sets from stacking
			// wobbles or leaving the icon tilted.
			_lockImage.transform.eulerAngles = Vector3.zero;
			_lockImage.transform.localScale = Vector3.one;

			Go.killAllTweensWithTarget(_lockImage.transform);

			if (!IsLocked || !_enoughMoney)
				return;

			// Starts at 1.1 and tweens back to 1.0 while shaking. Iterations of -1 loop forever in
			// ping-pong, and it is independent of time scale so it keeps moving when the game is
			// slowed.
			_lockImage.transform.localScale = Vector3.one * 1.1f;
			Go.to(_lockImage.transform, 0.5f,
				new GoTweenConfig().shake(Vector3.forward * 10.0f, GoShakeType.Eulers, 5).scale(1.0f).setEaseType(GoEaseType.CubicOut)
					.setIterations(-1, GoLoopType.PingPong).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate));
		}
	}

	public bool IsEnoughMoney
	{
		get { return _enoughMoney; }

		set
		{
			_enoughMoney = value;
			_buyPrice.color = _enoughMoney ? _canBuyColor : _originPriceColor;
		}
	}

	public IClickPerformable Owner { get; private set; }


	protected virtual void Awake()
	{
		Button = GetComponent<Button>();
		RectTransform = GetComponent<RectTransform>();

		Button.onClick.AddListener(() => Owner.PerformElementClick(this));

		_originPriceColor = _buyPrice.color;
	}

	protected virtual void OnDestroy()
	{
		Button.onClick.RemoveAllListeners();
		Go.killAllTweensWithTarget(_lockImage.transform);
	}


	public void Init(IClickPerformable owner, Sprite icon, string name, int price = 0, bool isAvailable = true, bool isEnoughMoney = true)
	{
		Owner = owner;

		_image.sprite = icon;

		// Without a sprite the icon object is hidden.
		_image.gameObject.SetActive(icon != null);

		Name = name;

		_text.text = Sl.GetValue(Name).ToUpper();

		Price = price;

		_buyPrice.text = Price.ToString();

		// This has to come before IsLocked, because the IsLocked setter reads IsEnoughMoney to
		// decide on interactability and the wobble.
		IsEnoughMoney = isEnoughMoney;

		IsLocked = !isAvailable;
	}
}
