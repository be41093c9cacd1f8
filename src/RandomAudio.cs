/*
 * Plays a random clip from Clips. While a replay is recording, it logs a Play event with the
 * volume scale under this object's path.
 */
using UnityEngine;
 
public class RandomAudio : TimeScaleDependedAudio
{
    public AudioClip[] Clips;
	private string _path;
 
	void Start()
	{
		// The path is computed once here and reused by every recorded event.
		_path = ReplaySystem.ReplayManager.GetGameObjectPath(transform);
	}
 
    public void Play(float volumeScale = 1)
    {
        AudioSource.PlayOneShot(Clips[Random.Range(0, Clips.Length)], volumeScale);
		
		if (Game.Instanse != null && Game.Instanse.ReplayManager.IsRecording)
		{
			Game.Instanse.ReplayManager.AddEvent(_path, "Play", volumeScale);
		}
    }
}
