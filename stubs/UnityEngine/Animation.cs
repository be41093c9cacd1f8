// Stand-in for the Unity engine (UnityEngine): legacy animation, as the replays use it. Curves with
// Hermite keys, clips of curves and events, and the Animation component that plays a clip: each frame
// (Animation.UpdateAll, called by the player loop after Update) a playing state's time moves by scaled
// delta x speed, every curve is sampled and written to its property, passed events are sent by SendMessage,
// and at the end the state stops and rewinds to 0.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    /// <summary>
    /// Unity's Keyframe also has weighted-tangent members (weightedMode, inWeight, outWeight); this
    /// stub's keys carry only time, value and the two tangents, so every segment is a plain Hermite
    /// curve.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    [Serializable]
    public class AnimationCurve
    {
        List<Keyframe> m_Keys = new List<Keyframe>();
        List<bool> m_Auto = new List<bool>(); // keys added by time and value get smooth tangents

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { foreach (var k in keys) AddKey(k); }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { m_Keys.Clear(); m_Auto.Clear(); foreach (var k in value) AddKey(k); }
        }
        public int length { get { return m_Keys.Count; } }
        public Keyframe this[int index] { get { return m_Keys[index]; } }

        /// <summary>Adds a key with smooth tangents; -1 when a key at that time exists.</summary>
        public int AddKey(float time, float value)
        {
            int i = Insert(new Keyframe(time, value), true);
            if (i >= 0) { Smooth(i - 1); Smooth(i); Smooth(i + 1); }
            return i;
        }

        public int AddKey(Keyframe key) { return Insert(key, false); }

        int Insert(Keyframe key, bool auto)
        {
            int i = m_Keys.Count;
            while (i > 0 && m_Keys[i - 1].time > key.time) i--;
            if (i > 0 && m_Keys[i - 1].time == key.time) return -1;
            m_Keys.Insert(i, key);
            m_Auto.Insert(i, auto);
            return i;
        }

        // Average of the slopes on both sides; flat at a peak or a dip so it doesn't overshoot there.
        void Smooth(int i)
        {
            if (i < 0 || i >= m_Keys.Count || !m_Auto[i]) return;
            int n = m_Keys.Count;
            float left = i > 0 ? Slope(i - 1, i) : float.NaN, right = i < n - 1 ? Slope(i, i + 1) : float.NaN;
            float t = n == 1 ? 0f : float.IsNaN(left) ? right : float.IsNaN(right) ? left : left * right <= 0f ? 0f : (left + right) * 0.5f;
            var k = m_Keys[i];
            k.inTangent = k.outTangent = t;
            m_Keys[i] = k;
        }

        float Slope(int a, int b) { return (m_Keys[b].value - m_Keys[a].value) / (m_Keys[b].time - m_Keys[a].time); }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            // Outside its keys the curve always holds the first or last value, because this stub
            // has no preWrapMode or postWrapMode; in Unity those can make a curve loop or
            // ping-pong past its ends.
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int lo = 0, hi = n - 1;
            while (hi - lo > 1) { int mid = (lo + hi) / 2; if (m_Keys[mid].time <= time) lo = mid; else hi = mid; }
            Keyframe k0 = m_Keys[lo], k1 = m_Keys[hi];
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float dt = k1.time - k0.time, s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * k0.outTangent * dt
                 + (-2 * s3 + 3 * s2) * k1.value + (s3 - s2) * k1.inTangent * dt;
        }

        internal float LastTime { get { return m_Keys.Count == 0 ? 0f : m_Keys[m_Keys.Count - 1].time; } }

        internal void Negate(int i)
        {
            var k = m_Keys[i];
            k.value = -k.value; k.inTangent = -k.inTangent; k.outTangent = -k.outTangent;
            m_Keys[i] = k;
        }

        internal void SmoothAll() { for (int i = 0; i < m_Keys.Count; i++) Smooth(i); }

        internal AnimationCurve Copy() { return new AnimationCurve { m_Keys = new List<Keyframe>(m_Keys), m_Auto = new List<bool>(m_Auto) }; }
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }

        internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }

        // The parameter the receiving method takes, as Unity picks it from the method's signature.
        internal object ArgumentFor(Type type)
        {
            if (type == typeof(int)) return intParameter;
            if (type == typeof(float)) return floatParameter;
            if (type == typeof(string)) return stringParameter;
            if (type == typeof(AnimationEvent)) return this;
            if (typeof(Object).IsAssignableFrom(type)) return objectReferenceParameter;
            return null;
        }
    }

    /// <summary>A legacy clip: curves bound to a path, a component type and a property, and events.</summary>
    public sealed class AnimationClip : Object
    {
        [Serializable]
        internal sealed class Binding
        {
            public string path, typeName, property;
            public AnimationCurve curve;
            [NonSerialized] Type m_Type;
            [NonSerialized] string m_Head;
            [NonSerialized] char m_Axis;
            // The property split at its last dot, canonical: "m_LocalPosition.x" -> "localPosition" and 'x'.
            public string head { get { Split(); return m_Head; } }
            public char axis { get { Split(); return m_Axis; } }
            void Split()
            {
                if (m_Head != null) return;
                int dot = property.LastIndexOf('.');
                m_Axis = dot < 0 ? '\0' : property[dot + 1];
                m_Head = Animation.Canonical(dot < 0 ? property : property.Substring(0, dot));
            }
            public Type type { get { return m_Type ?? (m_Type = Type.GetType(typeName)); } set { m_Type = value; typeName = value?.AssemblyQualifiedName; } }
        }

        [SerializeField] internal List<Binding> m_Bindings = new List<Binding>();
        [SerializeField] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public WrapMode wrapMode;

        /// <summary>The time of the last key or event.</summary>
        public float length
        {
            get
            {
                float len = 0f;
                foreach (var b in m_Bindings) len = Math.Max(len, b.curve.LastTime);
                foreach (var e in m_Events) len = Math.Max(len, e.time);
                return len;
            }
        }

        /// <summary>Sets (a copy of) the curve for the property; a null curve removes it.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            relativePath = relativePath ?? "";
            m_Bindings.RemoveAll(b => b.path == relativePath && b.type == type && b.property == propertyName);
            if (curve != null) m_Bindings.Add(new Binding { path = relativePath, type = type, property = propertyName, curve = curve.Copy() });
        }

        public void AddEvent(AnimationEvent evt)
        {
            int i = m_Events.Count;
            while (i > 0 && m_Events[i - 1].time > evt.time) i--;
            m_Events.Insert(i, evt.Copy());
        }

        /// <summary>Flips quaternion keys whose sign jumps from the key before, so rotations take the short way.</summary>
        public void EnsureQuaternionContinuity()
        {
            var groups = new Dictionary<string, AnimationCurve[]>();
            foreach (var b in m_Bindings)
            {
                if (!typeof(Transform).IsAssignableFrom(b.type)) continue;
                int c = b.head == "localRotation" ? "xyzw".IndexOf(b.axis) : -1;
                if (c < 0) continue;
                if (!groups.TryGetValue(b.path, out var q)) groups[b.path] = q = new AnimationCurve[4];
                q[c] = b.curve;
            }
            foreach (var q in groups.Values)
            {
                int n = int.MaxValue;
                foreach (var c in q) if (c != null) n = Math.Min(n, c.length);
                for (int i = 1; i < n; i++)
                {
                    float dot = 0f;
                    foreach (var c in q) if (c != null) dot += c[i].value * c[i - 1].value;
                    if (dot < 0f) foreach (var c in q) c?.Negate(i);
                }
                foreach (var c in q) c?.SmoothAll();
            }
        }

        internal AnimationClip Copy(string newName)
        {
            var copy = new AnimationClip { name = newName, wrapMode = wrapMode };
            foreach (var b in m_Bindings) copy.m_Bindings.Add(new Binding { path = b.path, type = b.type, property = b.property, curve = b.curve.Copy() });
            foreach (var e in m_Events) copy.m_Events.Add(e.Copy());
            return copy;
        }
    }

    /// <summary>
    /// Unlike Unity's AnimationState, this one has no weight, layer, blend mode or normalized time,
    /// so at most one state plays and states never blend.
    /// </summary>
    public sealed class AnimationState
    {
        internal readonly AnimationClip m_Clip;
        internal float m_Time, m_Cursor; // m_Cursor: where events were sent up to
        internal bool m_Enabled;

        internal AnimationState(AnimationClip clip, string name) { m_Clip = clip; this.name = name; wrapMode = clip.wrapMode; }

        public string name { get; set; }
        public AnimationClip clip { get { return m_Clip; } }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return m_Clip.length; } }
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>Setting it moves playback there; the next update samples there and sends no events for the jump.</summary>
        public float time { get { return m_Time; } set { m_Time = m_Cursor = value; } }
    }

    /// <summary>
    /// Unity's Animation also offers CrossFade, Blend, PlayQueued and Sample; this stub provides
    /// none of them, only Play, Stop, AddClip, RemoveClip and the state lookups.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        [NonSerialized] List<AnimationState> m_States;
        [NonSerialized] Dictionary<AnimationClip.Binding, Component> m_Targets;

        /// <summary>The default clip, played by Play().</summary>
        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

        List<AnimationState> States
        {
            get
            {
                if (m_States != null) return m_States;
                m_States = new List<AnimationState>();
                foreach (var c in m_Clips) if (c != null) m_States.Add(new AnimationState(c, c.name));
                return m_States;
            }
        }

        public AnimationState this[string name] { get { return States.Find(s => s.name == name); } }
        public bool isPlaying { get { return States.Exists(s => s.m_Enabled); } }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.m_Enabled; }

        /// <summary>Adds a copy of the clip under the name (replacing a clip of that name).</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new NullReferenceException("AddClip: the clip is null");
            RemoveClip(newName);
            var copy = clip.Copy(newName);
            m_Clips.Add(copy);
            States.Add(new AnimationState(copy, newName));
        }

        public void RemoveClip(string clipName)
        {
            States.RemoveAll(s => s.name == clipName);
            m_Clips.RemoveAll(c => c == null || c.name == clipName);
            m_Targets = null;
        }

        public bool Play()
        {
            if (m_Clip == null) return false;
            if (this[m_Clip.name] == null) { m_Clips.Add(m_Clip); States.Add(new AnimationState(m_Clip, m_Clip.name)); }
            return Play(m_Clip.name);
        }

        /// <summary>Plays the state from its current time (Stop rewinds), stopping the others, and samples it at once.</summary>
        public bool Play(string animation)
        {
            var state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (var s in States)
                if (s != state && s.m_Enabled) { s.m_Enabled = false; s.m_Time = s.m_Cursor = 0f; }
            state.m_Enabled = true;
            state.m_Cursor = state.m_Time;
            Sample(state.m_Clip, SampleTime(state));
            return true;
        }

        /// <summary>Stops every state and rewinds it to 0 (the objects keep their last pose).</summary>
        public void Stop()
        {
            foreach (var s in States) { s.m_Enabled = false; s.m_Time = s.m_Cursor = 0f; }
        }

        void OnEnable() { if (playAutomatically && m_Clip != null) Play(); }

        // ---- playback (the player loop calls UpdateAll once a frame, after Update and coroutines) ----

        internal static void UpdateAll(float dt)
        {
            foreach (var a in Engine.Live<Animation>())
                if (a.enabled && a.m_States != null) a.Step(dt);
        }

        WrapMode Mode(AnimationState s) { return s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode; }

        float SampleTime(AnimationState s)
        {
            float len = s.length;
            var mode = Mode(s);
            if (len <= 0f) return 0f;
            if (mode == WrapMode.Loop) return Mathf.Repeat(s.m_Time, len);
            if (mode == WrapMode.PingPong) return Mathf.PingPong(s.m_Time, len);
            return Math.Min(s.m_Time, len);
        }

        void Step(float dt)
        {
            foreach (var s in m_States.ToArray())
            {
                if (!s.m_Enabled || m_Destroyed) continue;
                var mode = Mode(s);
                bool loops = mode == WrapMode.Loop || mode == WrapMode.PingPong;
                float len = s.length, from = s.m_Cursor;
                s.m_Time = Math.Max(0f, s.m_Time + dt * s.speed);
                bool end = !loops && mode != WrapMode.ClampForever && s.speed > 0f && s.m_Time >= len;
                if (end) s.m_Time = len;
                float to = s.m_Time;
                s.m_Cursor = to;
                Sample(s.m_Clip, SampleTime(s));
                SendEvents(s.m_Clip, from, to, end, loops ? len : 0f);
                if (end) { s.m_Enabled = false; s.m_Time = s.m_Cursor = 0f; }
            }
        }

        // Going forward, events in [from, to) are sent (and one at the very end); going back, those in (to, from].
        void SendEvents(AnimationClip clip, float from, float to, bool end, float loopLength)
        {
            var events = clip.m_Events;
            if (events.Count == 0 || m_Destroyed) return;
            if (to >= from && (to > from || end))
            {
                int first = 0, last = 0;
                if (loopLength > 0f) { first = (int)Math.Floor(from / loopLength); last = (int)Math.Floor(to / loopLength); }
                for (int k = first; k <= last; k++)
                    foreach (var e in events.ToArray())
                    {
                        float t = e.time + k * loopLength;
                        if (t >= from && (t < to || (end && t <= to))) Send(e);
                    }
            }
            else if (to < from)
            {
                var list = events.ToArray();
                for (int i = list.Length - 1; i >= 0; i--)
                    if (list[i].time <= from && list[i].time > to) Send(list[i]);
            }
        }

        void Send(AnimationEvent e)
        {
            if (m_Destroyed || string.IsNullOrEmpty(e.functionName)) return;
            object arg = null;
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = Engine.FindMethod(c.GetType(), e.functionName, 1);
                if (m != null) { arg = e.ArgumentFor(m.GetParameters()[0].ParameterType); break; }
            }
            // A missing receiver is skipped silently here through DontRequireReceiver, whereas
            // Unity reports an error for an animation event that no component on the object
            // receives.
            gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
        }

        // ---- writing sampled values ----

        void Sample(AnimationClip clip, float time)
        {
            Dictionary<Transform, Quaternion> rotations = null;
            Dictionary<Transform, Vector3> eulers = null;
            foreach (var b in clip.m_Bindings)
            {
                var target = Target(b);
                if (target == null) continue;
                float v = b.curve.Evaluate(time);
                string head = b.head;
                char axis = b.axis;
                if (target is Transform tr)
                {
                    switch (head)
                    {
                        case "localPosition": tr.localPosition = With(tr.localPosition, axis, v); continue;
                        case "localScale": tr.localScale = With(tr.localScale, axis, v); continue;
                        case "localRotation":
                            if (rotations == null) rotations = new Dictionary<Transform, Quaternion>();
                            if (!rotations.TryGetValue(tr, out var q)) q = tr.localRotation;
                            if (axis == 'x') q.x = v; else if (axis == 'y') q.y = v; else if (axis == 'z') q.z = v; else if (axis == 'w') q.w = v;
                            rotations[tr] = q;
                            continue;
                        case "localEulerAngles": case "localEulerAnglesBaked": case "localEulerAnglesRaw":
                            if (eulers == null) eulers = new Dictionary<Transform, Vector3>();
                            if (!eulers.TryGetValue(tr, out var e)) e = tr.localEulerAngles;
                            eulers[tr] = With(e, axis, v);
                            continue;
                    }
                }
                else if (target is SpriteRenderer sr && head == "color")
                {
                    var c = sr.color;
                    if (axis == 'r') c.r = v; else if (axis == 'g') c.g = v; else if (axis == 'b') c.b = v; else if (axis == 'a') c.a = v;
                    sr.color = c;
                    continue;
                }
                else if (target is Camera cam && (b.property == "orthographic size" || b.property == "field of view"))
                {
                    if (b.property == "orthographic size") cam.orthographicSize = v; else cam.fieldOfView = v;
                    continue;
                }
                // Any binding not handled above is written by reflection to a field or property
                // named exactly as the binding's property. Only float, double, int, long and bool
                // members take the value, so a binding to a member of another type, or to a name
                // no member has, changes nothing.
                SetMember(target, b.property, v);
            }
            if (rotations != null)
                foreach (var p in rotations)
                {
                    var q = p.Value;
                    float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                    p.Key.localRotation = m > 1e-6f ? new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m) : Quaternion.identity;
                }
            if (eulers != null)
                foreach (var p in eulers) p.Key.localEulerAngles = p.Value;
        }

        /// <summary>"m_LocalPosition" -> "localPosition", "m_Color" -> "color"; other names stay.</summary>
        internal static string Canonical(string name)
        {
            if (name.StartsWith("m_") && name.Length > 2) return char.ToLowerInvariant(name[2]) + name.Substring(3);
            return name;
        }

        static Vector3 With(Vector3 v, char axis, float value)
        {
            if (axis == 'x') v.x = value; else if (axis == 'y') v.y = value; else if (axis == 'z') v.z = value;
            return v;
        }

        // The component a binding writes to: path from this object, then the component of the binding's type.
        Component Target(AnimationClip.Binding b)
        {
            if (m_Targets == null) m_Targets = new Dictionary<AnimationClip.Binding, Component>();
            if (m_Targets.TryGetValue(b, out var found) && found != null) return found;
            var t = string.IsNullOrEmpty(b.path) ? transform : transform.Find(b.path);
            var type = b.type;
            if (t == null || type == null) return null;
            found = typeof(Transform).IsAssignableFrom(type) ? t : t.GetComponent(type);
            if (found != null) m_Targets[b] = found;
            return found;
        }

        static readonly Dictionary<string, MemberInfo> s_Members = new Dictionary<string, MemberInfo>();

        // Any other property: a field (public or not, on the type or a base) or a property of that name.
        static void SetMember(Component target, string name, float v)
        {
            var type = target.GetType();
            string key = type.FullName + ":" + name;
            if (!s_Members.TryGetValue(key, out var member))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (var t = type; t != null && member == null; t = t.BaseType)
                    member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
                s_Members[key] = member;
            }
            if (member is FieldInfo f) { var value = Convert(v, f.FieldType); if (value != null) f.SetValue(target, value); }
            else if (member is PropertyInfo p && p.CanWrite) { var value = Convert(v, p.PropertyType); if (value != null) p.SetValue(target, value, null); }
        }

        static object Convert(float v, Type type)
        {
            if (type == typeof(float)) return v;
            if (type == typeof(double)) return (double)v;
            if (type == typeof(int)) return (int)Math.Round(v);
            if (type == typeof(long)) return (long)Math.Round(v);
            if (type == typeof(bool)) return v > 0.5f;
            return null;
        }
    }
}
