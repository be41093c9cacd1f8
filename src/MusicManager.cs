/*
 * Keeps one music player alive across scene loads and plays menu or game tracks through a single
 * AudioSource. Init instantiates the prefab from Resources, and it must run before any other
 * static member, since those members use _instance. The play methods set flags that Update checks
 * every frame to restart a finished clip. Volume is a 0–1 multiplier applied to the source volume
 * captured in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MusicManager : MonoBehaviour
{
    static private MusicManager _instance;

    static private float _musicVolume = 1;

    static private int _trackIndex;

    static private List<int> _trackIndexies = new List<int>();

    static public bool IsInited
    {
        get { return _instance != null; }
    }

    static public bool IsTimeScaleDepended
    {
        get { return _instance._timeScaleDepended; }
        set { _instance._timeScaleDepended = value; }
    }

    [SerializeField]
    private AudioSource _music;
    /// <summary>
    /// Holds the AudioSource's own volume as set on the prefab, so MusicVolume 1 restores that
    /// level rather than full volume.
    /// </summary>
    static private float _baseMusicVolume;
    [Space(10)]
    [SerializeField]
    private AudioClip _menuTrack;
    [SerializeField]
    private AudioClip[] _tracks;
    [Space(10)]
    [SerializeField]
    private bool _timeScaleDepended;

    static public bool IsMenuMusicPlaying { get; private set; }
    static public bool IsMusicPlaying { get; private set; }
    static public float MusicVolume
    {
        get { return _musicVolume; }
        set
        {
            _musicVolume = Mathf.Clamp01(value);
            _instance._music.volume = _baseMusicVolume * _musicVolume;
        } 
    }

    void Awake()
    {
        _baseMusicVolume = _music.volume;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        // When a clip ends, a game track is followed by a random other track, while the menu track
        // simply replays.
        if (IsMusicPlaying && !_instance._music.isPlaying)
        {
            PlayMusic();
        }
        else if (IsMenuMusicPlaying && !_instance._music.isPlaying)
        {
            PlayMenuMusic();
        }

        // With scaling off, pitch and volume are reset only when the pitch still differs from 1,
        // so later frames write nothing.
        if (!_timeScaleDepended)
        {
            if (_music.pitch != 1)
            {
                _music.pitch = 1;
                _music.volume = _baseMusicVolume * _musicVolume;
            }

            return;
        }

        // For example, a time scale of 0.5 gives pitch 0.5 and half the current volume, and a time
        // scale of 0 silences the music.
        if (_music.pitch != Time.timeScale)
        {
            _music.pitch = Time.timeScale;
            _music.volume = _baseMusicVolume * _musicVolume * Time.timeScale;
        }   
    }

    static public void Init()
    {
        if (_instance != null)
        {
            return;
        }
        _instance = Instantiate(Resources.Load<MusicManager>(typeof(MusicManager).Name));
    }

    static public void PlayMenuMusic()
    {
        _instance._music.clip = _instance._menuTrack;
        _instance._music.Play();
        IsMusicPlaying = false;
        IsMenuMusicPlaying = true;
    }

    static public void PlayMusic(int index = -1)
    {
        // A non-negative index must be a valid index into _tracks.
        if (index > -1)
        {
            _trackIndex = index;
        }
        else
        {
            // Collects every index except the current one, so with tracks 0–2 and current 1 the
            // pick comes from {0, 2}; with one track the list is empty and that track replays.
            _trackIndexies.Clear();
            for (int i = 0; i < _instance._tracks.Length; i++)
            {
                if (i != _trackIndex)
                {
                    _trackIndexies.Add(i);
                }
            }
            if (_trackIndexies.Count > 0)
                _trackIndex = _trackIndexies[UnityEngine.Random.Range(0, _trackIndexies.Count)];
        }

        _instance._music.clip = _instance._tracks[_trackIndex];
        _instance._music.Play();
        IsMusicPlaying = true;
        IsMenuMusicPlaying = false;
    }

    static public void StopMusic(bool pause = false)
    {
        if (pause)
        {
            _instance._music.Pause();
        }
        else
        {
            _instance._music.Stop();
        }
        // Clearing both flags keeps Update from restarting a paused or stopped source.
        IsMusicPlaying = false;
        IsMenuMusicPlaying = false;
    }

    static public void PauseMusic()
    {
        StopMusic(true);
    }

    static public void SetMusicVolume(float volume, float time)
    {
        // A negative time applies the volume at once; otherwise the clamped value is stored and
        // the source volume is tweened linearly over that time.
        if (time < 0)
        {
            MusicVolume = volume;
            return;
        }

        _musicVolume = Mathf.Clamp01(volume);
        Go.to(_instance._music, time, new GoTweenConfig()
                                        .floatProp("volume", _baseMusicVolume * _musicVolume, false)
                                        .setEaseType(GoEaseType.Linear));
    }
}
