// Stand-in for the Unity engine (UnityEngine): the player. It runs the game's MonoBehaviours on simulated
// time as the Unity player does (messages, frames, coroutines, scene loads, cloning). Not part of Unity's API:
// the host (example/) and the tests use Engine to register scenes and resources and to run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_NewComponents = new List<Component>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<string> s_SceneOrder = new List<string>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static int s_DeferAwake;
        static string s_PendingScene;
        static float s_FixedAccumulator;

        /// <summary>Objects made while this is set are assets (prefabs): outside the scene, never awoken.</summary>
        public static bool BuildingAssets;
        public static bool QuitRequested { get; internal set; }
        public static bool IsRunning { get { return !QuitRequested; } }
        public static float FrameTime = 1f / 60f;
        public static string DataPath;

        public static void RegisterScene(string name, Action build)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = build;
        }

        public static string SceneName(int index) { return s_SceneOrder[index]; }
        public static int SceneIndex(string name) { return s_SceneOrder.IndexOf(name); }

        public static void RegisterResource(string path, Object asset)
        {
            var go = asset as GameObject ?? (asset as Component)?.gameObject;
            if (go != null) MarkAsset(go);
            Resources.s_Assets[path] = asset;
        }

        static void MarkAsset(GameObject go)
        {
            go.m_IsAsset = true;
            s_Objects.Remove(go);
            s_NewComponents.RemoveAll(c => c.gameObject == go);
            foreach (Transform child in go.transform) MarkAsset(child.gameObject);
        }

        /// <summary>Destroys every object and forgets scene loads and quit; the registered scenes and resources stay.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) if (go.transform.m_Parent == null) DestroyNow(go);
            foreach (var go in s_Objects.ToArray()) { go.m_Destroyed = true; go.m_Components.ForEach(c => c.m_Destroyed = true); }
            s_Objects.Clear(); s_NewComponents.Clear(); s_Coroutines.Clear(); s_Destroys.Clear();
            s_PendingScene = null; QuitRequested = false; s_FixedAccumulator = 0;
            Time.Reset();
            PlayerPrefs.Reload();
            Input.s_Buttons.Clear();
        }

        /// <summary>Loads a scene at once, as the player does at its start.</summary>
        public static void LoadScene(string name)
        {
            s_PendingScene = name;
            DoSceneLoad();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count && IsRunning; i++) Frame(); }
        public static void RunSeconds(float unscaledSeconds) { RunFrames(Mathf.CeilToInt(unscaledSeconds / FrameTime)); }

        public static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_Destroyed).ToArray(); }

        public static IEnumerable<T> Live<T>() where T : Component
        {
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is T t && !c.m_Destroyed) yield return t;
        }

        internal static void Register(GameObject go) { if (!go.m_IsAsset) s_Objects.Add(go); }

        // ---- the frame ----

        public static void Frame()
        {
            if (QuitRequested) return;
            Time.BeginFrame(FrameTime);
            float scaled = FrameTime * Time.timeScale;
            s_FixedAccumulator = Math.Min(s_FixedAccumulator + scaled, 0.3333f);
            while (Time.fixedDeltaTime > 0 && s_FixedAccumulator >= Time.fixedDeltaTime)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                ResumeCoroutines(Phase.Fixed);
            }
            Time.EndFixedSteps();
            RunStarts();
            CallAll("Update");
            ResumeCoroutines(Phase.Update);
            Animation.UpdateAll(Time.deltaTime);
            CallAll("LateUpdate");
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroys();
            if (s_PendingScene != null) DoSceneLoad();
        }

        static void RunStarts()
        {
            while (s_NewComponents.Count > 0)
            {
                var list = s_NewComponents.ToArray();
                s_NewComponents.Clear();
                foreach (var c in list)
                {
                    if (c.m_Destroyed || c.m_Started) continue;
                    if (!c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled)) { s_Pending.Add(c); continue; }
                    c.m_Started = true;
                    var r = Invoke(c, "Start", null);
                    if (r is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
            s_NewComponents.AddRange(s_Pending); s_Pending.Clear();
        }
        static readonly List<Component> s_Pending = new List<Component>();

        static void CallAll(string message)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !c.m_Destroyed && mb.enabled && c.m_Started && go.activeInHierarchy) Invoke(c, message, null);
            }
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            string key = type.FullName + ":" + name + ":" + args;
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
                if (found != null) break;
            }
            return s_Methods[key] = found;
        }

        static object Invoke(object target, string name, object arg)
        {
            var m = FindMethod(target.GetType(), name, 0);
            try
            {
                if (m != null) return m.Invoke(target, null);
                m = FindMethod(target.GetType(), name, 1);
                if (m != null) return m.Invoke(target, new[] { arg });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return null;
        }

        /// <summary>Calls the method if the object has one of that name (with its argument when it takes one).</summary>
        internal static bool Send(object target, string name, object arg)
        {
            if (!(target is MonoBehaviour) && !(target is ScriptableObject)) return false;
            var m = FindMethod(target.GetType(), name, 1) ?? FindMethod(target.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void SendIfPresent(object target, string name) { Invoke(target, name, null); }

        // ---- activation ----

        internal static void ComponentAdded(Component c)
        {
            if (c.gameObject.m_IsAsset) return;
            s_NewComponents.Add(c);
            if (c.gameObject.activeInHierarchy && s_DeferAwake == 0) Activate(c);
        }

        static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken) { c.m_Awoken = true; Invoke(c, "Awake", null); }
            if (c is Behaviour b && !c.m_Enabled && b.enabled && c.gameObject.activeInHierarchy) { c.m_Enabled = true; Invoke(c, "OnEnable", null); }
        }

        static void Deactivate(Component c)
        {
            if (c.m_Enabled) { c.m_Enabled = false; Invoke(c, "OnDisable", null); }
        }

        internal static void RefreshActivation(GameObject go)
        {
            if (go.m_IsAsset || s_DeferAwake > 0) return;
            bool now = go.activeInHierarchy;
            if (now != go.m_WasActive)
            {
                go.m_WasActive = now;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (now) Activate(c);
                    else
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    }
                }
            }
            foreach (var child in go.transform.m_Children.ToArray()) RefreshActivation(child.gameObject);
        }

        internal static void RefreshEnabled(Behaviour b)
        {
            if (b.gameObject.m_IsAsset || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b); else Deactivate(b);
        }

        // ---- coroutines ----

        enum Phase { Update, Fixed, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine };
            // An owner that is inactive in the hierarchy gets back a Coroutine that is never
            // scheduled, and nothing is logged here, unlike Unity, which logs an error that the
            // coroutine couldn't be started because the game object is inactive.
            if (!owner.gameObject.activeInHierarchy) return co;
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.m_Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { co.m_Done = true; s_Coroutines.Remove(co); return; }
            var y = co.m_Routine.Current;
            if (y is IEnumerator nested) y = StartCoroutine(co.m_Owner, nested);
            co.m_Wait = y;
            co.m_Frame = Time.frameCount;
            if (y is WaitForSeconds w) co.m_Until = Time.time + w.m_Seconds;
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !s_Coroutines.Contains(co)) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; s_Coroutines.Remove(co); continue; }
                if (Ready(co, phase)) Step(co);
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            var y = co.m_Wait;
            if (y is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            if (y is WaitForSeconds) return Time.time >= co.m_Until;
            if (y is Coroutine c) return c.m_Done;
            if (y is WWW www) return www.isDone;
            return co.m_Frame < Time.frameCount;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (ReferenceEquals(co.m_Owner, owner)) { co.m_Done = true; s_Coroutines.Remove(co); }
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            var due = s_Destroys.Where(p => p.Value <= Time.time).ToList();
            s_Destroys.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        /// <summary>
        /// A Transform passed here takes its whole GameObject with it, unlike Unity, which refuses
        /// to destroy a Transform component and logs an error instead.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.m_Components.ToArray()) DestroyComponent(c);
                go.m_Destroyed = true;
                var parent = go.transform.m_Parent;
                if (parent != null) parent.m_Children.Remove(go.transform);
                s_Objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            Deactivate(c);
            if (c is MonoBehaviour mb) StopAllCoroutines(mb);
            if (c.m_Awoken) Invoke(c, "OnDestroy", null);
            c.m_Destroyed = true;
        }

        // ---- scenes ----

        internal static void RequestScene(string name)
        {
            if (!s_Scenes.ContainsKey(name)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            s_PendingScene = name;
        }

        static void DoSceneLoad()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            foreach (var go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.transform.root.gameObject.m_DontDestroy && go.transform.m_Parent == null) DestroyNow(go);
            s_Destroys.RemoveAll(p => p.Key.m_Destroyed);
            Application.s_LoadedLevelName = name;
            var before = new HashSet<GameObject>(s_Objects);
            s_DeferAwake++;
            try { s_Scenes[name](); }
            finally { s_DeferAwake--; }
            foreach (var go in s_Objects.Where(g => !before.Contains(g)).ToArray())
                if (go.transform.m_Parent == null) RefreshActivation(go);
        }

        // ---- cloning (Instantiate) ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<object, object>(), false);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            s_DeferAwake++;
            GameObject root;
            try
            {
                root = CloneObject(srcGo, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map, true);
                root.name = srcGo.name + "(Clone)";
                root.transform.m_LocalPosition = position ?? srcGo.transform.position;
                root.transform.m_LocalRotation = rotation ?? srcGo.transform.rotation;
                root.transform.m_LocalScale = srcGo.transform.m_LocalScale;
            }
            finally { s_DeferAwake--; }
            RefreshActivation(root);
            return (Object)map[original];
        }

        static GameObject CloneObject(GameObject src, Dictionary<object, object> map)
        {
            bool assets = BuildingAssets;
            BuildingAssets = false;
            var go = new GameObject(src.name);
            BuildingAssets = assets;
            map[src] = go;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.tag = src.tag; go.layer = src.layer;
            if (src.transform is RectTransform) go.AddComponent(typeof(RectTransform));
            var t = go.transform;
            map[src.transform] = t;
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            if (src.transform is RectTransform srt) CopyFields(srt, t, map, true);
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.m_GameObject = go;
                go.m_Components.Add(clone);
                map[c] = clone;
                ComponentAdded(clone);
            }
            foreach (var child in src.transform.m_Children)
            {
                var childClone = CloneObject(child.gameObject, map);
                childClone.transform.m_Parent = t;
                t.m_Children.Add(childClone.transform);
            }
            return go;
        }

        static bool IsSerialized(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            return f.IsPublic || engineType || f.IsDefined(typeof(SerializeField), true);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, bool stopAtComponent)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour)) continue;
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f, engineType)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (v.GetType().IsValueType) return v;
            if (depth > 8) return null;
            if (v is Array a)
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var item in list) nl.Add(CopyValue(item, map, depth + 1));
                return nl;
            }
            if (v.GetType().IsSerializable || v.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(v.GetType(), true);
                for (var t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f, t.Assembly == typeof(Engine).Assembly)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return null;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal object m_Wait;
        internal int m_Frame;
        internal float m_Until;
        internal bool m_Done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// In this stub isDone is always true and progress is always 1, unlike Unity, where they
        /// report the operation's real state until it finishes.
        /// </summary>
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }
}
