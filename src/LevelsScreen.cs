/*
 * Shows the level list and coin counter. A click on an unlocked level loads it, and a click on a
 * locked one asks for confirmation before buying it. Coins writes both the displayed counter and
 * the saved user data.
 */
using SimpleLocalization.Models;

using UnityEngine;

public class LevelsScreen : BaseMenuScreen
{
	[SerializeField]
	private LevelSelectPanel _levelSelectPanel;

	[SerializeField]
	private DynamicText _coinsText;


	private void Start()
	{
		_levelSelectPanel.Init();
		_levelSelectPanel.ElementClick += LevelSelectPanelOnElementClick;

		_coinsText.Clear(App.UserData.Coins.Value);
	}

	private void OnDestroy()
	{
		_levelSelectPanel.ElementClick -= LevelSelectPanelOnElementClick;
	}


	public int Coins
	{
		get { return _coinsText.Value; }

		set 
		{
			_coinsText.Value = value;
			App.UserData.Coins.SetAndSave(value);
		}
	}


	private void LevelSelectPanelOnElementClick(ScrollElement scrollElement)
	{
		if (scrollElement.IsLocked)
		{
			// A click on a locked level that costs more than the current coins does nothing.
			if (Coins < scrollElement.Price)
				return;

			MessageBox.Show(string.Format(Sl.GetValue("BuyDialog"), scrollElement.Text),
				new MessageBoxConfig().SetOkAction(delegate (string s)
				{
					// On OK the price is deducted and saved, the entry unlocks, and the bought
					// status is persisted.
					Coins -= scrollElement.Price;
					scrollElement.IsLocked = false;
					App.UserData.SetAndSaveItemBuyStatus(scrollElement.Name, true);

					if (Analytics.GA != null)
						Analytics.GA.LogEvent("Buy", "关卡", scrollElement.Name, App.UserData.PlayedTime.Value / 60);

				}).SetCancelButton(true));
		}
		else
			MainMenu.Instance.LoadLevel(scrollElement.Name);
	}
}
