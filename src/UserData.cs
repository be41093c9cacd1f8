/*
 * Holds the player's saved values as typed wrappers created in the constructor: coins, goal
 * progress, sound and slow-motion switches, and played time. Purchase flags and level records are
 * not stored as fields; each call builds a new wrapper from a key derived from the item or level
 * name.
 */
using PlayerPrefsExtended;
using UnityEngine;

public class UserData
{
	public UserData()
	{
		Coins = new PlayerPrefInt("Coins", true, 100);
		GoalIndex = new PlayerPrefInt("GoalIndex", true, 0);
		GoalValue = new PlayerPrefFloat("GoalValue", true, 0.0f);
		Sound = new PlayerPrefBool("Sound", true, true);
		SlowMo = new PlayerPrefBool("SlowMo", true, true);
		PlayedTime = new PlayerPrefInt("PlayedTime", true, 0);
	}


	public PlayerPrefInt Coins { get; private set; }

	public PlayerPrefInt GoalIndex { get; private set; }

	public PlayerPrefFloat GoalValue { get; private set; }

	public PlayerPrefBool Sound { get; private set; }

	public PlayerPrefBool SlowMo { get; private set; }

	public PlayerPrefInt PlayedTime { get; private set; }

	/// <summary>
	/// The key is the item name plus " HasBought", and an item that was never stored reads as
	/// false.
	/// </summary>
	public bool GetItemBuyStatus (string itemName)
	{
		return new PlayerPrefBool (itemName + " HasBought", true, false).Value;
	}

	public void SetAndSaveItemBuyStatus (string itemName, bool status)
	{
		new PlayerPrefBool (itemName + " HasBought", true, false).SetAndSave (status);
	}

	/// <summary>
	/// The key is the level name plus " Record", and a level with nothing stored reads as 0.
	/// </summary>
	public int GetLevelRecord (string levelName)
	{
		return new PlayerPrefInt (levelName + " Record", true, 0).Value;
	}

	public void SetAndSaveLevelRecord (string levelName, int score)
	{
		new PlayerPrefInt (levelName + " Record", true, 0).SetAndSave (score);
	}

	#region save

	public void SaveAll ()
	{
		Coins.Save ();
		GoalIndex.Save ();
		GoalValue.Save ();
		PlayedTime.Save ();
	}

	#endregion

}
