/*
 * Engine sound that can be muted back to its starting volume. Its pitch is game speed times a
 * value mapped between Pitch and MaxPitch.
 */
using UnityEngine;
 
public class EngineAudio : TimeScaleDependedAudio
{
    private float _volume;
    private bool _mute;
    private float _pitch = 1f;
    public float MaxPitch = 5f;
 
    protected override void Awake()
    {
        base.Awake();
        _volume = AudioSource.volume;
    }
 
    /// <summary>
    /// Replaces the base pitch rule, so the mapped _pitch is used instead of Pitch. It starts at 1
    /// until Value is set.
    /// </summary>
    protected override void Update()
    {
        if (AudioSource.pitch != Time.timeScale * _pitch)
        {
            AudioSource.pitch = Time.timeScale * _pitch;
        }
    }
 
    public float Value
    {
        get { return _pitch; }
        // The input is clamped to 0..1 and mapped linearly, so with Pitch 1 and MaxPitch 5 a value
        // of 0.5 stores 3. The getter returns the mapped pitch.
        set { _pitch = Pitch + Mathf.Clamp01(value) * (MaxPitch - Pitch); }
 
    }
 
    public bool IsMuted
    {
        get { return _mute; }
        set { _mute = value; AudioSource.volume = _mute ? 0 : _volume; }
    }
}
