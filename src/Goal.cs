/*
 * A task with a reward, a type and a target amount. Its localized description is built once, in
 * the constructor, from Sl lookups. It is not rebuilt later, so it stays in whatever language was
 * active at construction. Progress is not stored here: CheckForComplete and GetAmountDescription
 * read App.UserData.GoalValue, which other code adds to as events happen.
 */
using System;
using SimpleLocalization.Models;
using UnityEngine;

/// <summary>
/// Задание.
/// </summary>
public class Goal
{
    public Goal(int reward, GoalType type, int amount, bool inOneDismount, string additional = "")
    {
        Reward = reward;
        Type = type;
        Amount = amount;
        InOneDismount = inOneDismount;
        Additional = additional;

        // Each type joins localized fragments and the amount in its own order, and most pass
        // Amount alongside the key so the lookup can pick a wording for that number.
        switch (Type)
        {
            case GoalType.Score:
                // For example, Amount 1000 gives the GoalScore text, then "1000", then the NPoints
                // text looked up with 1000.
                Description = Sl.GetValue("GoalScore") + " " + Amount + " " + Sl.GetValue("NPoints", Amount);
                break;

            case GoalType.Bones:
                // A non-empty Additional picks the target's key by concatenation, "GoalBreak" +
                // Additional; otherwise the generic GoalBones text is used.
                if (!string.IsNullOrEmpty(Additional))
                {
                    Description = string.Format("{0} {1} {2} {3}",
                        Sl.GetValue("GoalBreak"), Sl.GetValue("GoalBreak" + Additional), Amount, Sl.GetValue("NTimes", Amount));
                }
                else
                {
                    Description = string.Format("{0} {1} {2} {3}",
                        Sl.GetValue("GoalBreak"), Sl.GetValue("GoalBones"), Amount, Sl.GetValue("NTimes", Amount));
                }
                break;

            case GoalType.Flips:
                Description = string.Format("{0} {1} {2}",
                    Sl.GetValue("GoalMake"), Amount, Sl.GetValue("NFlips", Amount));
                break;

            case GoalType.Air:
                Description = string.Format("{0} {1} {2}",
                    Sl.GetValue("GoalAir"), Amount, Sl.GetValue("NSeconds", Amount));
                break;

            case GoalType.VehicleParts:
                Description = string.Format("{0} {1} {2}",
                    Sl.GetValue("GoalBreak"), Amount, Sl.GetValue("NVehicleParts", Amount));
                break;

            case GoalType.ScoreWithoutVehicle:
                Description = string.Format("{0} {1} {2} {3}",
                    Sl.GetValue("GoalScore"), Amount, Sl.GetValue("NPoints", Amount), Sl.GetValue("GoalWithoutVehicle"));
                break;

            case GoalType.Velocity:
                // Here the localized string is itself the format pattern, and Amount fills its {0}
                // placeholder.
                Description = string.Format(Sl.GetValue("GoalVelocity"), Amount);
                // Velocity goals always become single-attempt, whatever was passed in, so they
                // always get the GoalOnce suffix.
                InOneDismount = true;
                break;

            case GoalType.TNT:
                Description = string.Format(Sl.GetValue("GoalTNT"), Amount);
                break;

            case GoalType.Arrows:
                Description = string.Format("{0} {1} {2}",
                    Sl.GetValue("GoalArrows"), Amount, Sl.GetValue("NTimes", Amount));
                break;

            case GoalType.Saws:
                Description = string.Format("{0} {1} {2}",
                    Sl.GetValue("GoalSaws"), Amount, Sl.GetValue("NTimes", Amount));
                break;

            case GoalType.ScoreAlive:
                Description = string.Format("{0} {1} {2} {3}",
                    Sl.GetValue("GoalScore"), Amount, Sl.GetValue("NPoints", Amount), Sl.GetValue("GoalAlive"));
                break;

            case GoalType.Meters:
                Description = string.Format("{0} {1} {2}",
                    Sl.GetValue("GoalMeters"), Amount, Sl.GetValue("NMeters", Amount));
                break;
        }

        // This runs after the switch, so the suffix is added for every type.
        if (InOneDismount)
        {
            Description += " " + Sl.GetValue("GoalOnce");
        }
    }

    /// <summary>
    /// Награда.
    /// </summary>
    public int Reward { get; set; }

    /// <summary>
    /// Тип задания.
    /// </summary>
    public GoalType Type { get; private set; }

    /// <summary>
    /// Необходимое к достижению количество.
    /// </summary>
    public int Amount { get; private set; }

    /// <summary>
    /// Нужно ли выполнить за одну попытку.
    /// </summary>
    public bool InOneDismount { get; private set; }

    /// <summary>
    /// Дополнительные параметры.
    /// </summary>
    public string Additional { get; private set; }

    /// <summary>
    /// Описание задания.
    /// </summary>
    public string Description { get; private set; }

    /// <summary>
    /// Проверяет, выполнено задание или нет.
    /// </summary>
    /// <returns>Выполнено или нет.</returns>
    public bool CheckForComplete()
    {
        // Progress is rounded before comparing, so 4.6 meets an Amount of 5; Mathf.RoundToInt
        // sends halves to the even number, so 4.5 rounds to 4.
        return Mathf.RoundToInt(App.UserData.GoalValue.Value) >= Amount;
    }

    /// <summary>
    /// Получет описание прогресса выполнения задания.
    /// </summary>
    /// <returns>Описание.</returns>
    public string GetAmountDescription()
    {
        // Clamping keeps the shown progress between 0 and Amount; for example, a value of 7.2 with
        // Amount 5 shows "(5 / 5)".
        return "(" + Mathf.Clamp(Mathf.RoundToInt(App.UserData.GoalValue.Value), 0, Amount) + " / " + Amount + ")";
    }
}
