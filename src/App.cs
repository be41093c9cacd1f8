/*
 * Holds game-wide static state and builds it in the static constructor, which runs the first time
 * any member is touched. The constructor starts services and picks the language. It loads levels,
 * props, vehicles and dolls from Resources into parallel name and price lists sorted by price,
 * reads saved replays into ReplaysData, and generates a goal list from a seeded shuffle. The
 * Get*Count methods check those lists against UserData coins and purchase flags. The Tween*
 * helpers slide UI transforms in and out with the Go tween library.
 */
using System;
using System.Collections.Generic;
using ReplaySystem.Models;
using UnityEngine;

public static class App 
{
	#region static

	public static UserData UserData { get; private set; }

	/// <summary>
	/// Each Names list is index-aligned with its Prices list, because both are filled in one loop
	/// over items sorted by ascending price, so LevelPrices[i] is the price of LevelNames[i].
	/// </summary>
	public static List<string> LevelNames { get; private set; }
	public static List<int> LevelPrices { get; private set; }
	public static List<string> PropNames { get; private set; }
	public static List<int> PropPrices { get; private set; }
	public static List<string> VehicleNames { get; private set; }
	public static List<int> VehiclePrices { get; private set; }
	public static List<string> DollNames { get; private set; }
	public static List<int> DollPrices { get; private set; }
	public static List<Goal> Goals { get; private set; }

	public static string CurrentLevelName { get; set; }

	public static Replay Replay { get; set; }
	public static DismountData ReplayData { get; set; }
	public static bool ReplayFromMenu { get; set; }
	public static Dictionary<string, DismountData> ReplaysData { get; private set; }

	/// <summary>
	/// Dictionary.Add throws ArgumentException when the name is already present. The constructor
	/// adds many replays without sorting and sorts once at the end; pass withSort when adding a
	/// single replay later.
	/// </summary>
	public static void AddReplayData (string name, DismountData data, bool withSort = false)
	{
		ReplaysData.Add (name, data);
		if (withSort)
			SortReplaysData ();
	}

	/// <summary>
	/// Copies the entries to a list, sorts them by ascending Value.Time, then clears the dictionary
	/// and re-adds them in that order. The sort is not stable, so replays with equal Time may swap
	/// places.
	/// </summary>
	public static void SortReplaysData ()
	{
		var pairs = new List<KeyValuePair<string, DismountData>>(ReplaysData);
		pairs.Sort((pair1, pair2) => pair1.Value.Time.CompareTo(pair2.Value.Time));
		ReplaysData.Clear();
		foreach (var pair in pairs)
			ReplaysData.Add(pair.Key, pair.Value);
	}

	/// <summary>
	/// Counts levels the player has not bought yet but can afford now. Example: with 500 coins and
	/// prices [0, 300, 800], where the free level is already owned, the result is 1, because 800
	/// exceeds 500. The other three counters apply the same rule to their own parallel lists.
	/// </summary>
	public static int GetAvailableLevelsCount ()
	{
		int count = 0;

		for (int i = 0; i < LevelNames.Count; ++i)
		{
			if (UserData.GetItemBuyStatus (LevelNames [i]) ||
			    LevelPrices [i] > UserData.Coins.Value)
				continue;
			count++;
		}

		return count;
	}

	public static int GetAvailableVehiclesCount ()
	{
		int count = 0;

		for (int i = 0; i < VehicleNames.Count; ++i)
		{
			if (UserData.GetItemBuyStatus (VehicleNames [i]) ||
			    VehiclePrices [i] > UserData.Coins.Value)
				continue;
			count++;
		}

		return count;
	}

	public static int GetAvailablePropsCount ()
	{
		int count = 0;

		for (int i = 0; i < PropNames.Count; ++i)
		{
			if (UserData.GetItemBuyStatus (PropNames [i]) ||
			    PropPrices [i] > UserData.Coins.Value)
				continue;
			count++;
		}

		return count;
	}

	public static int GetAvailableDollsCount ()
	{
		int count = 0;

		for (int i = 0; i < DollNames.Count; ++i)
		{
			if (UserData.GetItemBuyStatus (DollNames [i]) ||
			    DollPrices [i] > UserData.Coins.Value)
				continue;
			count++;
		}

		return count;
	}

	#endregion

	#region UI static
	/// <summary>
	/// Unity's == null override also returns true for destroyed components. activeSelf reads only
	/// the object's own flag, so a child of an inactive parent still counts as enabled.
	/// </summary>
	public static bool IsNullOrDisabled(Component component)
	{
		return component == null || !component.gameObject.activeSelf;
	}

	/// <summary>
	/// Hides the object, then tweens it from 300 units above back to its current position over a
	/// random 0.35 to 0.7 seconds. onIterationStart re-shows it only when motion starts, so it
	/// stays hidden during the Loading.FadeTime delay. The Bottom, Right and Left variants differ
	/// only in offset, with 350 units for the sideways ones.
	/// </summary>
	public static void TweenFromTop(Transform trnsfrm, bool withDelay = true)
	{
		trnsfrm.gameObject.SetActive(false);

		Go.from(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(trnsfrm.position + new Vector3(0, 300), false)
				.setDelay(withDelay ? Loading.FadeTime : 0f)
				.setEaseType(GoEaseType.BackOut)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
					.onIterationStart((tween) => { trnsfrm.gameObject.SetActive(true);}));
	}

	/// <summary>
	/// Moves the object 300 units up from where it is. On completion it hides the object and puts
	/// it back at startPos, so a later TweenFromTop starts from the original spot rather than the
	/// offset one. The other To* helpers follow this pattern with their own offsets.
	/// </summary>
	public static void TweenToTop(Transform trnsfrm)
	{
		var startPos = trnsfrm.position;
		Go.to(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(startPos + new Vector3 (0, 300), false)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				.setEaseType(GoEaseType.BackOut)
				.onComplete((tween) => 
			{ 
				trnsfrm.gameObject.SetActive(false);
				trnsfrm.position = startPos;
			})
		);
	}

	public static void TweenFromBottom(Transform trnsfrm, bool withDelay = true)
	{
		trnsfrm.gameObject.SetActive(false);

		Go.from(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(trnsfrm.position + new Vector3(0, -300), false)
				.setDelay(withDelay ? Loading.FadeTime : 0f)
				.setEaseType(GoEaseType.BackOut)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
					.onIterationStart((tween) => { trnsfrm.gameObject.SetActive(true);}));
	}

	public static void TweenToBottom(Transform trnsfrm)
	{
		var startPos = trnsfrm.position;
		Go.to(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(startPos + new Vector3 (0, -300), false)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				.setEaseType(GoEaseType.BackOut)
				.onComplete((tween) => 
			{ 
				trnsfrm.gameObject.SetActive(false);
				trnsfrm.position = startPos;
			})
		);
	}

	public static void TweenFromRight(Transform trnsfrm, bool withDelay = true)
	{
		trnsfrm.gameObject.SetActive(false);

		Go.from(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(trnsfrm.position + new Vector3(350, 0), false)
				.setDelay(withDelay ? Loading.FadeTime : 0f)
				.setEaseType(GoEaseType.BackOut)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
					.onIterationStart((tween) => { trnsfrm.gameObject.SetActive(true);}));
	}

	public static void TweenToRight(Transform trnsfrm)
	{
		var startPos = trnsfrm.position;
		Go.to(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(startPos + new Vector3 (350, 0), false)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				.setEaseType(GoEaseType.BackOut)
				.onComplete((tween) => 
			{ 
				trnsfrm.gameObject.SetActive(false);
				trnsfrm.position = startPos;
			})
		);
	}

	public static void TweenFromLeft(Transform trnsfrm, bool withDelay = true)
	{
		trnsfrm.gameObject.SetActive(false);

		Go.from(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(trnsfrm.position + new Vector3(-350, 0), false)
				.setDelay(withDelay ? Loading.FadeTime : 0f)
				.setEaseType(GoEaseType.BackOut)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
					.onIterationStart((tween) => { trnsfrm.gameObject.SetActive(true);}));
	}

	public static void TweenToLeft(Transform trnsfrm)
	{
		var startPos = trnsfrm.position;
		Go.to(trnsfrm, UnityEngine.Random.Range(.35f, .7f),
				new GoTweenConfig()
				.position(startPos + new Vector3 (-350, 0), false)
				.setUpdateType(GoUpdateType.TimeScaleIndependentUpdate)
				.setEaseType(GoEaseType.BackOut)
				.onComplete((tween) => 
			{ 
				trnsfrm.gameObject.SetActive(false);
				trnsfrm.position = startPos;
			})
		);
	}

	#endregion

	#region init static

	/// <summary>
	/// Runs once, on the first access to any App member. Order matters: UserData must exist before
	/// the item loops mark free items, and ReplaysData must exist before AddReplayData is called.
	/// </summary>
	static App()
	{
		// A throw from any of these service starts skips the ones after it in this block. It is
		// only logged, so the rest of the constructor still runs.
		try
		{
			AdManager.Init ("YOUR_ADMOB_AD_UNIT_ID", true, null, 8);
			Analytics.Init ();
			UnityEngine.Advertisements.Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
		}
		catch (Exception ex)
		{
			Debug.LogException (ex);
		}

		// Russian, Ukrainian and Belarusian system languages all switch to the ru localization,
		// and only if it exists; otherwise the current language stays.
		if (Application.systemLanguage == SystemLanguage.Russian ||
		    Application.systemLanguage == SystemLanguage.Ukrainian ||
		    Application.systemLanguage == SystemLanguage.Belarusian)
		{
			if (SimpleLocalization.Models.Sl.IsLanguageExist ("ru"))
			{
				SimpleLocalization.Models.Sl.ChangeLanguage ("ru");
			}
		}



		UserData = new UserData();
		ReplaysData = new Dictionary<string, DismountData> ();

		#region levels

		LevelNames = new List<string>();
		LevelPrices = new List<int>();

		// Loads every Level asset under Resources/Levels into a typed array so it can be sorted by
		// Price. Array.Sort is unstable, so equal prices may come out in any order.
		var levels = Resources.LoadAll ("Levels/", typeof(Level));
		Level[] levelsTemp = new Level[levels.Length];

		for (int i = 0; i < levels.Length; ++i)
			levelsTemp [i] = levels [i] as Level;

		// Сортируем уровни по цене
		Array.Sort(levelsTemp, (l1, l2) => l1.Price.CompareTo(l2.Price));

		foreach (var level in levelsTemp)
		{
			LevelNames.Add (level.name);
			LevelPrices.Add(level.Price);

			// Items priced zero or below are stored as bought, so they are usable at once and
			// never counted as available to buy. The prop, vehicle and doll loops below apply the
			// same rule.
			if (level.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (level.name, true);
		}

		#endregion

		#region props

		PropNames = new List<string>();
		PropPrices = new List<int>();

		var props = Resources.LoadAll ("Props/", typeof(Prop));
		Prop[] propsTemp = new Prop[props.Length];

		for (int i = 0; i < props.Length; ++i)
			propsTemp [i] = props [i] as Prop;

		// Сортируем пропсы по цене
		Array.Sort(propsTemp, (p1, p2) => p1.Price.CompareTo(p2.Price));

		foreach (var prop in propsTemp)
		{
			PropNames.Add (prop.name);
			PropPrices.Add(prop.Price);

			if (prop.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (prop.name, true);
		}

		#endregion

		#region vehicles

		VehicleNames = new List<string>();
		VehiclePrices = new List<int>();

		var vehicles = Resources.LoadAll ("Vehicles/", typeof(Vehicle));
		Vehicle[] vehiclesTemp = new Vehicle[vehicles.Length];

		for (int i = 0; i < vehicles.Length; ++i)
			vehiclesTemp [i] = vehicles [i] as Vehicle;

		// Сортируем машины по цене
		System.Array.Sort(vehiclesTemp, (v1, v2) => v1.Price.CompareTo(v2.Price));

		foreach (var vehicle in vehiclesTemp)
		{
			VehicleNames.Add (vehicle.name);
			VehiclePrices.Add(vehicle.Price);

			if (vehicle.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (vehicle.name, true);
		}
		#endregion

		#region dolls

		DollNames = new List<string>();
		DollPrices = new List<int>();

		var dolls = Resources.LoadAll ("Dolls/", typeof(Doll));
		Doll[] dollsTemp = new Doll[dolls.Length];

		for (int i = 0; i < dolls.Length; ++i)
			dollsTemp [i] = dolls [i] as Doll;

		// Сортируем кукол по цене
		Array.Sort(dollsTemp, (v1, v2) => v1.Price.CompareTo(v2.Price));

		foreach (var doll in dollsTemp)
		{
			DollNames.Add (doll.name);
			DollPrices.Add(doll.Price);

			if (doll.Price <= 0)
				UserData.SetAndSaveItemBuyStatus (doll.name, true);
		}
		#endregion

		// Only names whose additional data exists are added, each without sorting; the single
		// SortReplaysData call afterwards orders them all by Time.
		foreach (var replayName in ReplaySystem.ReplayManager.LoadReplaysNames ())
			if (ReplaySystem.ReplayManager.CheckReplayAdditionalDataExist (replayName))
				AddReplayData (replayName, ReplaySystem.ReplayManager.LoadReplayAdditionalData<DismountData> (replayName));
		SortReplaysData ();

		// Writes the buy flags set above to disk, then lets Unity release loaded assets that
		// nothing still references.
		PlayerPrefs.Save ();
		Resources.UnloadUnusedAssets ();

		#region goals

		Goals = new List<Goal>();

		var goalVariants = new List<GoalVariant>();
		goalVariants.Add(new GoalVariant(GoalType.Score, true, null, 10, (i) => i * 2000, 0));
		goalVariants.Add(new GoalVariant(GoalType.Score, false, null, 10, (i) => i * 10000, 0));
		goalVariants.Add(new GoalVariant(GoalType.ScoreWithoutVehicle, true, null, 10, (i) => i * 1500, 20));
		goalVariants.Add(new GoalVariant(GoalType.ScoreWithoutVehicle, false, null, 10, (i) => i * 10000, 20));
		goalVariants.Add(new GoalVariant(GoalType.Air, true, null, 5, (i) => 1 + i, 0));
		goalVariants.Add(new GoalVariant(GoalType.Air, false, null, 10, (i) => i * 5, 0));
		goalVariants.Add(new GoalVariant(GoalType.Flips, true, null, 5, (i) => i, 0));
		goalVariants.Add(new GoalVariant(GoalType.Flips, false, null, 10, (i) => i * 3, 0));
		goalVariants.Add(new GoalVariant(GoalType.VehicleParts, true, null, 9, (i) => i, 10));
		goalVariants.Add(new GoalVariant(GoalType.VehicleParts, false, null, 9, (i) => i * 10, 10));
		goalVariants.Add(new GoalVariant(GoalType.Velocity, true, null, 10, (i) => (i + 1) * 10, 0));
		goalVariants.Add(new GoalVariant(GoalType.Bones, true, null, 10, (i) => 1 + (i - 1) * 4, 10));
		goalVariants.Add(new GoalVariant(GoalType.Bones, false, null, 10, (i) => i * 20, 10));
		goalVariants.Add(new GoalVariant(GoalType.Bones, true, "Leg", 5, (i) => i * 2, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, false, "Leg", 5, (i) => i * 20, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, true, "Arm", 5, (i) => i * 2, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, false, "Arm", 5, (i) => i * 20, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, true, "Spine", 5, (i) => i, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, false, "Spine", 5, (i) => i * 20, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, true, "Head", 5, (i) => i, 30));
		goalVariants.Add(new GoalVariant(GoalType.Bones, false, "Head", 5, (i) => i * 20, 30));

		goalVariants.Add(new GoalVariant(GoalType.Score, true, null, 10, (i) => 20000 + i * 3000, 158));
		goalVariants.Add(new GoalVariant(GoalType.Score, false, null, 10, (i) => 100000 + i * 30000, 158));
		goalVariants.Add(new GoalVariant(GoalType.ScoreWithoutVehicle, true, null, 10, (i) => 15000 + i * 1500, 158));
		goalVariants.Add(new GoalVariant(GoalType.ScoreWithoutVehicle, false, null, 10, (i) => 100000 + i * 10000, 158));
		goalVariants.Add(new GoalVariant(GoalType.Air, true, null, 4, (i) => 6 + i, 180));
		goalVariants.Add(new GoalVariant(GoalType.Air, false, null, 5, (i) => 50 + i * 5, 158));
		goalVariants.Add(new GoalVariant(GoalType.VehicleParts, false, null, 3, (i) => 90 + i * 10, 160));
		goalVariants.Add(new GoalVariant(GoalType.TNT, true, null, 10, (i) => i, 158));
		goalVariants.Add(new GoalVariant(GoalType.TNT, false, null, 10, (i) => i * 5, 158));
		goalVariants.Add(new GoalVariant(GoalType.Bones, true, null, 6, (i) => 38 + i * 2, 180));
		goalVariants.Add(new GoalVariant(GoalType.Bones, false, null, 5, (i) => 200 + i * 20, 160));

		goalVariants.Add(new GoalVariant(GoalType.ScoreAlive, true, null, 10, (i) => i * 1000, 242));
		goalVariants.Add(new GoalVariant(GoalType.ScoreAlive, false, null, 5, (i) => i * 5000, 242));
		goalVariants.Add(new GoalVariant(GoalType.Arrows, true, null, 10, (i) => i * 1, 242));
		goalVariants.Add(new GoalVariant(GoalType.Arrows, false, null, 10, (i) => i * 10, 242));
		goalVariants.Add(new GoalVariant(GoalType.Saws, true, null, 10, (i) => i * 1, 242));
		goalVariants.Add(new GoalVariant(GoalType.Saws, false, null, 10, (i) => i * 10, 242));
		goalVariants.Add(new GoalVariant(GoalType.Meters, true, null, 12, (i) => 40 + i * 5, 242));
		goalVariants.Add(new GoalVariant(GoalType.Meters, false, null, 12, (i) => 250 + i * 50, 242));
		goalVariants.Add(new GoalVariant(GoalType.TNT, false, null, 10, (i) => 50 + i * 5, 250));
		
		// Seeding fixes the random sequence used by the shuffles below, so the goal order repeats
		// from run to run. The seed also governs later UnityEngine.Random calls, such as tween
		// durations.
		UnityEngine.Random.seed = 24;
		int goalsLeftCount = 100;
		int goalsMade = 0;
		var availableVariants = new List<GoalVariant>();
		
		// Each round collects variants whose ApearAfter is at most goalsMade, or falls back to all
		// remaining variants if none qualify, then shuffles them and takes one goal from each.
		// Example: in the first round goalsMade is 0, so only variants with ApearAfter 0 take
		// part, and their goals raise goalsMade enough to admit more variants later.
		while (goalsLeftCount > 0)
		{
			availableVariants.Clear();

			foreach (var variant in goalVariants)
			{
				if (variant.ApearAfter <= goalsMade)
					availableVariants.Add(variant);
			}

			if (availableVariants.Count == 0)
				availableVariants.AddRange(goalVariants);


			// The comparer returns -1, 0 or 1 at random, which acts as a rough shuffle rather than
			// a real ordering.
			availableVariants.Sort((v1, v2) => UnityEngine.Random.Range(-1, 2));


			foreach (var variant in availableVariants)
			{
				goalsMade ++;
				// goalsMade is incremented first, so rewards run 110, 120, 130 and so on;
				// GetTotalGoalsMoney sums the same series.
				Goals.Add(variant.GetNextGoal(100 + goalsMade * 10));
				if (variant.Left == 0)
				{
					// Removing from goalVariants is allowed here because the loop iterates over
					// the separate availableVariants list.
					goalVariants.Remove(variant);
				}
			}
			
			goalsLeftCount = 0;
			
			foreach (var variant in goalVariants)
			{
				goalsLeftCount += variant.Left;
			}
		}
		
		#endregion
		

		Go.duplicatePropertyRule = GoDuplicatePropertyRuleType.RemoveRunningProperty;
		Go.logLevel = GoLogLevel.Info;

	}

	/// <summary>
	/// Has no body; calling it ensures the static constructor has run, so the startup work happens
	/// at the call site rather than at some later first access.
	/// </summary>
	public static void Init()
	{
	}
	#endregion

	/// <summary>
	/// Sums the reward series used by goal generation, where goal k pays 100 + 10k. Example: 3
	/// goals give 110 + 120 + 130 = 360, and zero or a negative amount gives 0.
	/// </summary>
	private static int GetTotalGoalsMoney (int goalsAmount)
	{
		int result = 0;
		
		for (int i = 0; i < goalsAmount; ++i)
		{
			result += 100 + 10 * (i + 1);
		}
		
		return result;
	}
}
