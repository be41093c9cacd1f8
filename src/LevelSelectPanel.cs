/*
 * Builds one scroll element per level name from a prefab, fills it with icon, price, bought status
 * and affordability, and passes element clicks on through ElementClick. UpdateElements needs Init
 * to have run first, and it refreshes only affordability.
 */
using System;

using UnityEngine;

public class LevelSelectPanel : MonoBehaviour, IClickPerformable
{
	private ScrollElement[] _elements;

	[SerializeField]
	private ScrollElement _elementPrefab;

	[SerializeField]
	private RectTransform _content;

	[SerializeField]
	private RectTransform _comingSoon;


	public void Init()
	{
		_elements = new ScrollElement[App.LevelNames.Count];

		// Coming-soon is moved out of the content while the entries are added, then reparented, so
		// it ends up as the last child after every level.
		_comingSoon.SetParent(transform);

		for (int i = 0; i < App.LevelNames.Count; i++)
		{
			ScrollElement element = Instantiate(_elementPrefab);
			element.RectTransform.SetParent(_content);
			// SetParent keeps the world scale by default, so the scale is reset to one under the
			// content.
			element.RectTransform.localScale = Vector3.one;
			_elements[i] = element;

			string elementName = App.LevelNames[i];

			// LevelPrices is indexed in parallel with LevelNames. Icons load from Resources under
			// LevelIcons by level name.
			element.Init(this, Resources.Load<Sprite>("LevelIcons/" + elementName), elementName, App.LevelPrices[i], App.UserData.GetItemBuyStatus(elementName), App.UserData.Coins.Value >= App.LevelPrices[i]);
		}

		_comingSoon.SetParent(_content);
	}

	public void UpdateElements()
	{
		for (int i = 0; i < App.LevelNames.Count; i++)
		{
			_elements[i].IsEnoughMoney = Game.Instanse.Coins >= App.LevelPrices[i];
		}
	}

	public event Action<ScrollElement> ElementClick;

	public void PerformElementClick(ScrollElement element)
	{
		if (ElementClick != null)
			ElementClick(element);
	}
}
