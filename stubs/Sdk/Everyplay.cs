// Stand-in for the Everyplay video-sharing SDK (a service, not rebuilt): recording is always ready; it prints what it would record and share.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);

    static ReadyForRecordingDelegate _readyForRecording;
    static readonly Dictionary<string, object> _metadata = new Dictionary<string, object>();

    /// <summary>
    /// Recording is supported here, so a new subscriber hears "ready" at once.
    /// </summary>
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add
        {
            _readyForRecording += value;
            if (value != null)
                value(true);
        }
        remove
        {
            _readyForRecording -= value;
        }
    }

    public static void StartRecording()
    {
        _metadata.Clear();
        Debug.Log("[Everyplay] StartRecording");
    }

    public static void StopRecording()
    {
        Debug.Log("[Everyplay] StopRecording");
    }

    public static void SetMetadata(string key, object value)
    {
        _metadata[key] = value;
        Debug.Log("[Everyplay] SetMetadata " + key + " = " + value);
    }

    public static void ShowSharingModal()
    {
        var text = new List<string>();
        foreach (var pair in _metadata)
            text.Add(pair.Key + "=" + pair.Value);
        Debug.Log("[Everyplay] ShowSharingModal for the last recording (" + string.Join(", ", text.ToArray()) + ")");
    }

    public static void Show()
    {
        Debug.Log("[Everyplay] Show the video community");
    }
}
