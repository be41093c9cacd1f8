/*
 * Base for sounds whose source is enabled only if the user's sound setting is on. Every frame the
 * pitch is set to Time.timeScale times Pitch, so slow motion lowers it.
 */
using UnityEngine;
 
[RequireComponent(typeof(AudioSource))]
public class TimeScaleDependedAudio : MonoBehaviour
{
    private AudioSource _audio;
    public float Pitch = 1;
 
    protected virtual void Awake()
    {
        AudioSource.enabled = App.UserData.Sound.Value;
    }
 
    protected virtual void Update()
    {
        if (AudioSource.pitch != Time.timeScale * Pitch)
        {
            AudioSource.pitch = Time.timeScale * Pitch;
        }
    }
 
	/// <summary>
	/// Looks up the AudioSource on first use and caches it.
	/// </summary>
	public AudioSource AudioSource { get { return _audio ?? (_audio = GetComponent<AudioSource>()); } }
}
