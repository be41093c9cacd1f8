/*
 * A serializable record that its constructor fills once. Every property except SpawnedIds has a
 * private setter, so after construction callers can replace only the spawned-id list.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Класс который хранит в себе все данные, необходимые для восстановления во время воспроизведения реплея.
/// </summary>
[Serializable]
public class DismountData
{
    public DateTime Time { get; private set; }

    public string DollName { get; private set; }

    public string LevelName { get; private set; }

    public int PoseIndex { get; private set; }

    public string VehicleName { get; private set; }

    public string[] PropNames { get; private set; }

    public int Score { get; private set; }

    /// <summary>
    /// The constructor leaves this null until a caller assigns it.
    /// </summary>
    public List<int[]> SpawnedIds { get; set; }


    public DismountData(string dollName, string levelName, int poseIndex, string vehicleName, string[] propNames, int score)
    {
        // Local time, not UTC, read when the record is built rather than passed in.
        Time = DateTime.Now;
        DollName = dollName;
        LevelName = levelName;
        PoseIndex = poseIndex;
        VehicleName = vehicleName;
        PropNames = propNames;
        Score = score;
    }



}
