/*
 * Fills in and animates the results screen at the end of a run. Show turns the score into coins,
 * writes each score category with its localized unit word, and hides rows that do not apply. It
 * then sets up the goal panel and slides the panels and buttons into place. When the current goal
 * was completed, ChangeGoal pays the reward a moment later and swaps in the next goal. The buttons
 * go through Loading to reload the game scene, or clear the game and open the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine.UI;
using SimpleLocalization.Models;

public class EndScreen : MonoBehaviour
{
    [SerializeField]
    Transform _goalPanel;
    [SerializeField]
    Text _goalText;
    [SerializeField]
    DynamicText _goalRewardText;

    [SerializeField]
    CanvasGroup _statsGroup;
    [SerializeField]
    StatsTexts _statsTexts;

    [SerializeField]
    Button _restartButton;
    [SerializeField]
    Button _menuButton;

    [SerializeField]
    Indicator _levelsIndicator;

    void Start()
    {
        // The listeners added here are removed in OnDestroy.
        _restartButton.onClick.AddListener(() =>
        {
            Loading.Load("Game");
        });
        _menuButton.onClick.AddListener(() =>
        {
            // Only the menu path clears the game first; restart reloads without it.
            Game.Instanse.Clear();
            Loading.Load("Menu");
        });
    }

    void OnDestroy()
    {
        _restartButton.onClick.RemoveAllListeners();
        _menuButton.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// scores must hold Regular, Air, Flip and BoneBreak. It also needs Dismembered when the doll
    /// has a tear blood prefab, and VehicleBreak when vehicle is not null. Otherwise the dictionary
    /// indexer throws.
    /// </summary>
    public void Show(Doll doll, Vehicle vehicle, Dictionary<ScoreType, int> scores, Goal currentGoal, bool currentGoalCompleted, Goal newGoal)
    {
        gameObject.SetActive(true);
        
        // The coins are 3% of the score, rounded (1234 gives 37). They are added to
        // Game.Instanse.Coins on every call, so showing the screen twice pays twice.
        int coins = Mathf.RoundToInt(Game.Instanse.ScorePanel.Score * 0.03f);
        Game.Instanse.Coins += coins;
        _statsTexts.Coins.text = coins.ToString();
        _statsTexts.Damage.text = scores[ScoreType.Regular].ToString();
        // Sl.GetValue is given the count along with the key for the unit word.
        _statsTexts.AirTime.text = scores[ScoreType.Air] + " (~ " + Mathf.RoundToInt(doll.TotalAirTime) + " " + Sl.GetValue("NSeconds", Mathf.RoundToInt(doll.TotalAirTime)) + ")";
        _statsTexts.Flips.text = scores[ScoreType.Flip] + " (" + doll.TotalFlipCount + "  " + Sl.GetValue("NFlips", doll.TotalFlipCount) + ")";
        _statsTexts.BoneBreaking.text = scores[ScoreType.BoneBreak] + " (" + doll.TotalBoneBreaksCount + " " + Sl.GetValue("NTimes", doll.TotalBoneBreaksCount) + ")";
        // Without a tear blood prefab, both the label and the value of the dismemberment row are
        // hidden.
        if (doll.TearBloodPrefab != null)
            _statsTexts.Dismemberment.text = scores[ScoreType.Dismembered] + " (" + doll.TearedParts.Count + " " + Sl.GetValue("NParts", doll.TearedParts.Count) + ")";
        else
        {
            _statsTexts.DismembermentText.gameObject.SetActive(false);
            _statsTexts.Dismemberment.gameObject.SetActive(false);
        }
        if (vehicle != null)
        {
            var brokenPartsCount = vehicle.GetBrokenPartsCount();
            _statsTexts.VehicleBreaking.text = scores[ScoreType.VehicleBreak] + " (" + brokenPartsCount + " " + Sl.GetValue("NParts", brokenPartsCount) + ")";
        }
        else
        {
            _statsTexts.VehicleBreakingText.gameObject.SetActive(false);
            _statsTexts.VehicleBreaking.gameObject.SetActive(false);
        }

        // Go.from starts the goal panel 400 units higher and drops it to where it is now.
        Go.from(_goalPanel, 0.5f, new GoTweenConfig().position(_goalPanel.position + new Vector3(0, 400)).setEaseType(GoEaseType.BackOut));
        if (currentGoal != null)
        {
            _goalText.text = currentGoal.Description + "\n" + currentGoal.GetAmountDescription();
            // Clear shows the reward at once without counting, and its value is what ChangeGoal
            // pays out later.
            _goalRewardText.Clear(currentGoal.Reward);
        }
        else
        {
            _goalText.text = Sl.GetValue("GoalsCompleted");
            _goalRewardText.gameObject.SetActive(false);
        }

        // The stats fade in after 0.25 s while shrinking back from five times their width.
        _statsGroup.alpha = 0;
        Go.to(_statsGroup, 0.5f, new GoTweenConfig().floatProp("alpha", 1).setDelay(0.25f).setEaseType(GoEaseType.ExpoOut));
        Go.from(_statsGroup.transform, 0.5f, new GoTweenConfig().scale(new Vector3(5, 1, 1)).setDelay(0.25f).setEaseType(GoEaseType.BackOut));

        // Each button stays hidden until its tween starts after 0.65 s. The random durations make
        // the two buttons land at slightly different times.
        _restartButton.gameObject.SetActive(false);
        Go.from(_restartButton.transform, UnityEngine.Random.Range(0.35f, 0.5f), new GoTweenConfig().position(_restartButton.transform.position + new Vector3(0, -200)).setDelay(0.65f).setEaseType(GoEaseType.BackOut).onIterationStart(tween => { _restartButton.gameObject.SetActive(true); }));
        _menuButton.gameObject.SetActive(false);
        Go.from(_menuButton.transform, UnityEngine.Random.Range(0.35f, 0.5f), new GoTweenConfig().position(_menuButton.transform.position + new Vector3(0, -200)).setDelay(0.65f).setEaseType(GoEaseType.BackOut).onIterationStart(tween => { _menuButton.gameObject.SetActive(true); }));

        // Indicator hides itself when the count is zero or less.
        _levelsIndicator.Value = App.GetAvailableLevelsCount();

        // newGoal may be null; ChangeGoal then just collapses the panel.
        if (currentGoalCompleted)
            StartCoroutine(ChangeGoal(newGoal));
    }

    IEnumerator ChangeGoal(Goal newGoal)
    {
        // Timeline: wait 0.75 s, enlarge and tint the panel, pay the reward, wait 1.5 s, then
        // collapse the panel over 0.35 s and open it again with the new goal.
        yield return new WaitForSeconds(0.75f);
        var goalTextColor = _goalText.color;
        Go.to(_goalPanel.transform, 0.5f, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.BackOut));
        Go.to(_goalText, 0.5f, new GoTweenConfig().colorProp("color", new Color(0.5f, 0.8f, 0.5f)).setEaseType(GoEaseType.BackOut));

        // The reward is taken from the counter before it counts down to zero, so it is paid once.
        Game.Instanse.Coins += _goalRewardText.Value;
        _goalRewardText.Value = 0;
        // The available levels are read again after the coins change.
        _levelsIndicator.Value = App.GetAvailableLevelsCount();

        yield return new WaitForSeconds(1.5f);

        // The panel's x scale goes to 0.001 when a new goal follows and to exactly 0 when none
        // does.
        Go.to(_goalPanel.transform, 0.35f, new GoTweenConfig().scale(new Vector3(newGoal != null ? 0.001f : 0, 1.25f, 1.25f)).setEaseType(GoEaseType.ExpoIn));

        if (newGoal != null)
        {
            yield return new WaitForSeconds(0.35f);

            Go.to(_goalPanel.transform, 0.35f, new GoTweenConfig().scale(1.25f).setEaseType(GoEaseType.ExpoOut));
            // Restores the color saved before the green highlight.
            _goalText.color = goalTextColor;
            // The new goal shows only its description, without the amount line used in Show.
            _goalText.text = newGoal.Description;
            _goalRewardText.Clear(newGoal.Reward);
        }
    }

    /// <summary>
    /// A group of Text references that is filled in through the inspector and read through the
    /// properties below.
    /// </summary>
    [System.Serializable]
    class StatsTexts
    {
        [SerializeField]
        Text _coins;
        [SerializeField]
        Text _damage;
        [SerializeField]
        Text _airTime;
        [SerializeField]
        Text _flips;
        [SerializeField]
        Text _boneBreaking;
        [SerializeField]
        Text _dismembermentText;
        [SerializeField]
        Text _dismemberment;
        [SerializeField]
        Text _vehicleBreakingText;
        [SerializeField]
        Text _vehicleBreaking;

        public Text Coins
        {
            get
            {
                return _coins;
            }
        }
        public Text Damage
        {
            get
            {
                return _damage;
            }
        }
        public Text AirTime
        {
            get
            {
                return _airTime;
            }
        }
        public Text Flips
        {
            get
            {
                return _flips;
            }
        }
        public Text BoneBreaking
        {
            get
            {
                return _boneBreaking;
            }
        }
        public Text DismembermentText
        {
            get
            {
                return _dismembermentText;
            }
        }
        public Text Dismemberment
        {
            get
            {
                return _dismemberment;
            }
        }
        public Text VehicleBreakingText
        {
            get
            {
                return _vehicleBreakingText;
            }
        }
        public Text VehicleBreaking
        {
            get
            {
                return _vehicleBreaking;
            }
        }
    }
}
