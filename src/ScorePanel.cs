/*
 * Keeps the running score, the per-type totals and the best score, and shows them in UI text.
 * AddScore is the single entry point. It adds to the type bucket and the total, refreshes the
 * text, raises the best score when it is beaten, feeds goal progress for score goals, and shows
 * a popup. Awake must fill Scores before AddScore is called.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleLocalization.Models;

/// <summary>
/// Панель с общими очками.
/// </summary>
public class ScorePanel : MonoBehaviour
{
    /// <summary>
    /// Количество набранных очков во время игры.
    /// </summary>
    public int Score { get; private set; }

    /// <summary>
    /// Лучшее количество набранных очков за всё время игры.
    /// </summary>
    public int BestScore { get; private set; }

    /// <summary>
    /// Показатели конкретных игровых событий.
    /// </summary>
    public Dictionary<ScoreType, int> Scores { get; private set; }

    /// <summary>
    /// Выкл/Вкл работы панели очков.
    /// </summary>
    public bool IsDisabled { get; set; }

    private ScoreElement _last;

    private string _lastDesc;

    private int _lastAmount;

    /// <summary>
    /// A field initializer runs when the component is created, so this label is looked up once,
    /// while SetBestScore and ClearScore look theirs up on each call.
    /// </summary>
    private string _scoreText = Sl.GetValue("SCORE");

    [SerializeField]
    private ScoreElement _scoreElementPrefab;

    [SerializeField]
    private Text _mainScore;

    [SerializeField]
    private Text _bestScore;

    [SerializeField]
    private RectTransform _scoreElementsTransform;

    [SerializeField]
    private float _elementFadeInTime = 0.25f;

    [SerializeField]
    private float _elementDuration = 0.5f;

    [SerializeField]
    private float _elementFadeOutTime = 0.5f;

    private void Awake()
    {
        // Every enum name gets a zero entry here, so AddScore can use += without checking whether
        // the key exists.
        Scores = new Dictionary<ScoreType, int>();

        foreach (string scoreTypeName in Enum.GetNames(typeof (ScoreType)))
        {
            Scores.Add(
                (ScoreType) Enum.Parse(typeof (ScoreType), scoreTypeName),
                0);
        }
    }

    /// <summary>
    /// Добавляет указанное количество очков с заданным типом.
    /// </summary>
    /// <param name="amount">Количество очков, которые нужно добавить.</param>
    /// <param name="type">Тип очков.</param>
    /// <param name="desc">Описание очков. Очки с таким описанием будут суммироваться.</param>
    /// <param name="withElement">Нужно ли показывать панельку с очками.</param>
    public void AddScore(int amount, ScoreType type, string desc = null, bool withElement = true)
    {
        // When disabled, nothing is counted, including goal progress.
        if (IsDisabled)
            return;

        Scores[type] += amount;
        Score += amount;
        _mainScore.text = _scoreText + ": " + Score;

        // For example, with best 500 and score 480, adding 30 gives 510, and the best becomes 510.
        if (Score > BestScore)
        {
            SetBestScore(Score);
        }

        // A Score goal counts every amount, while a ScoreWithoutVehicle goal counts only while
        // Game.Instanse.Vehicle is null.
        if (Game.Instanse.Goal!= null && Game.Instanse.Goal.Type == GoalType.Score)
        {
            App.UserData.GoalValue.Add(amount);
        }

        if (Game.Instanse.Goal != null && Game.Instanse.Goal.Type == GoalType.ScoreWithoutVehicle)
        {
            if (Game.Instanse.Vehicle == null)
            {
                App.UserData.GoalValue.Add(amount);
            }
        }

        if (!withElement)
            return;

        // While the last popup lives, points with its description are summed into it.
        if (_last != null && _lastDesc == desc)
        {
            amount += _lastAmount;
            Destroy(_last.gameObject);
        }

        _last = Instantiate(_scoreElementPrefab);
        _last.RectTransform.SetParent(_scoreElementsTransform, false);
        _last.Init((desc != null ? desc + " " : "") + "+" + amount, _elementFadeInTime, _elementDuration, _elementFadeOutTime);
        _lastDesc = desc;
        _lastAmount = amount;
    }

    /// <summary>
    /// Устанавливает лучшее количество набранных очков.
    /// </summary>
    /// <param name="bestScore">Новое лучшее количество набранных очков.</param>
    public void SetBestScore(int bestScore)
    {
        BestScore = bestScore;

        _bestScore.text = Sl.GetValue("BEST") + ": " + BestScore;
    }

    /// <summary>
    /// Сбрасывает показатели набранных очков.
    /// </summary>
    public void ClearScore()
    {
        // Only the total is reset; Scores and BestScore keep their values.
        Score = 0;

        _mainScore.text = Sl.GetValue("SCORE") + ": " + Score;
    }
}
