// Stand-in for the Unity engine (UnityEngine): the particle system, plainly. Nothing is drawn; it counts
// its particles (bursts from Emit and the emission rate while playing), each living startLifetime seconds
// of scaled time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool loop = true;
        public bool playOnAwake = true;
        public float startSpeed = 5f;
        public float startSize = 1f;
        public float startLifetime = 5f;
        public Color startColor = Color.white;
        public float emissionRate = 10f;
        [SerializeField] float m_Duration = 5f;

        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_PlayStart, m_EmitFrom, m_EmitUntil, m_EmitLifetime;
        [NonSerialized] readonly List<KeyValuePair<int, float>> m_Bursts = new List<KeyValuePair<int, float>>();

        /// <summary>The length of one cycle in seconds (settable here so a host can set its prefabs up).</summary>
        public float duration { get { return m_Duration; } set { m_Duration = Math.Max(0.05f, value); } }

        public bool isPlaying { get { return m_Playing && (loop || Time.time - m_PlayStart < m_Duration); } }

        public int particleCount
        {
            get
            {
                float now = Time.time;
                m_Bursts.RemoveAll(b => b.Value <= now);
                int count = 0;
                foreach (var b in m_Bursts) count += b.Key;
                float until = Math.Min(now, loop ? m_EmitUntil : Math.Min(m_EmitUntil, m_PlayStart + m_Duration));
                float span = until - Math.Max(m_EmitFrom, now - m_EmitLifetime);
                if (span > 0f) count += (int)(span * emissionRate);
                return count;
            }
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.isPlaying) continue;
                ps.m_Playing = true;
                ps.m_PlayStart = ps.m_EmitFrom = Time.time;
                ps.m_EmitUntil = float.MaxValue;
                ps.m_EmitLifetime = ps.startLifetime;
            }
        }

        /// <summary>Stops emitting; the particles already out live on.</summary>
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (ps.m_Playing) ps.m_EmitUntil = Math.Min(ps.m_EmitUntil, Time.time);
                ps.m_Playing = false;
            }
        }

        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.m_Bursts.Clear();
                if (ps.isPlaying) ps.m_EmitFrom = Time.time;
                else ps.m_EmitFrom = ps.m_EmitUntil = 0f;
            }
        }

        /// <summary>Emits count particles at once, with the current start values.</summary>
        public void Emit(int count)
        {
            if (count > 0) m_Bursts.Add(new KeyValuePair<int, float>(count, Time.time + startLifetime));
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void Awake() { if (playOnAwake) Play(false); }
    }
}
