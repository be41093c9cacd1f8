// Stand-in for the Unity engine (UnityEngine): audio, plainly. Nothing is heard; an AudioSource keeps the
// state of what it plays (isPlaying lasts for the clip's length, advanced by unscaled time x pitch).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int m_Samples, m_Frequency = 44100;

        AudioClip() { }

        /// <summary>A blank clip of lengthSamples / frequency seconds (how a host makes its clips).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("frequency must be positive");
            return new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Frequency = frequency };
        }

        public float length { get { return (float)m_Samples / m_Frequency; } }
        public int samples { get { return m_Samples; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_Pan;
        public bool mute;
        public bool loop;
        public bool playOnAwake = true;

        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time, m_Stamp;
        [NonSerialized] readonly List<float> m_OneShots = new List<float>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { Advance(); m_Pitch = value; } }
        public float pan { get { return m_Pan; } set { m_Pan = Mathf.Clamp(value, -1f, 1f); } }

        /// <summary>True while the clip (or a one-shot) has time left; false while paused.</summary>
        public bool isPlaying { get { Advance(); return (m_Playing && !m_Paused) || m_OneShots.Count > 0; } }

        public void Play()
        {
            if (m_Clip == null || !isActiveAndEnabled) return;
            Advance();
            m_Playing = true; m_Paused = false; m_Time = 0;
        }

        public void Stop() { Advance(); m_Playing = m_Paused = false; m_Time = 0; m_OneShots.Clear(); }

        public void Pause() { Advance(); if (m_Playing) m_Paused = true; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Advance();
            m_OneShots.Add(clip.length);
        }

        // Moves playback on by the unscaled time since the last look, at the current pitch.
        void Advance()
        {
            float now = Time.unscaledTime, dt = Math.Max(0f, now - m_Stamp) * Math.Abs(m_Pitch);
            m_Stamp = now;
            if (dt <= 0f) return;
            if (m_Playing && !m_Paused)
            {
                m_Time += dt;
                float len = m_Clip != null ? m_Clip.length : 0f;
                if (m_Time >= len)
                {
                    if (loop && len > 0f) m_Time %= len;
                    else { m_Playing = false; m_Time = 0; }
                }
            }
            for (int i = m_OneShots.Count - 1; i >= 0; i--)
                if ((m_OneShots[i] -= dt) <= 0f) m_OneShots.RemoveAt(i);
        }

        void OnEnable() { m_Stamp = Time.unscaledTime; if (playOnAwake) Play(); }
        void OnDisable() { Stop(); }
    }
}
