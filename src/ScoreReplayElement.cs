/*
 * Records the score panel's Score into the replay as a curve on this component's _score field, and
 * each frame shows that value, truncated to an integer, after the localized SCORE label.
 */
using ReplaySystem;
using ReplaySystem.Models;
using UnityEngine;
using UnityEngine.UI;

public class ScoreReplayElement : BaseReplayElement
{
	[SerializeField]
	private float _score;

	[SerializeField]
	private ScorePanel _scorePanel;

	[SerializeField]
	private Text _scoreReplayText;

    /// <summary>
    /// Looked up once, when the component is constructed.
    /// </summary>
    private string _scoreText = SimpleLocalization.Models.Sl.GetValue("SCORE");

	#region Unity methods

	private void Update()
	{
        if (_scoreReplayText != null)
            _scoreReplayText.text = _scoreText + ": " + (int)_score;
	}

	#endregion

	#region Public methods

	public override void PrepareToRecord()
	{
		base.PrepareToRecord();

		// path to the current GameObject
		string path = ReplayManager.GetGameObjectPath(transform);
		AddCurve(new ReplayCurve(path, typeof(ScoreReplayElement), "_score", () => _scorePanel.Score));
	}

	#endregion
}
