using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using ReplaySystem.Models;
using System.Collections.Generic;

namespace ReplaySystem
{
    [RequireComponent(typeof(Animation))]
    [AddComponentMenu("Replay System/Replay Manager")]
    public class ReplayManager : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Animation component
        /// </summary>
        private Animation _animation;

        /// <summary>
        /// List of objects participating in recording
        /// </summary>
        private BaseReplayElement[] _replayElements;

        /// <summary>
        /// Start time of the recording
        /// </summary>
        private float _startTime;

        /// <summary>
        /// The replay into which we are recording
        /// </summary>
        private Replay _recordingReplay;

        /// <summary>
        /// State of animation during replay playing
        /// </summary>
        private AnimationState _state;

        /// <summary>
        /// Flag to indicate if replay was playing before reaches end
        /// </summary>
        private bool _wasPlaying;

        /// <summary>
        /// Displays additional information on the screen
        /// </summary>
        [SerializeField]
        private bool _debug;

        #endregion

        #region Properties

        /// <summary>
        /// Current loaded replay
        /// </summary>
        public Replay Replay { get; private set; }

        /// <summary>
        /// Flag to indicate that replay is now playing
        /// </summary>
        public bool IsPlaying { get { return _animation != null && _animation.isPlaying; } }

        /// <summary>
        /// Current replay time
        /// </summary>
        public float ReplayTime
        {
            get { return _state == null ? 0 : _state.time; }
            set
            {
                if (!CheckForReplayReady()) return;
                _state.time = Mathf.Clamp(value, 0, _state.length);
            }
        }

        /// <summary>
        /// The playback speed of the animation.
        /// </summary>
        public float ReplaySpeed
        {
            get { return _state == null ? 0 : _state.speed; }
            set
            {
                if (!CheckForReplayReady()) return;
                _state.speed = value;
            }
        }

        /// <summary>
        /// Length of replay
        /// </summary>
        public float ReplayLength { get { return _state == null ? 0 : _state.length; } }

        /// <summary>
        /// Flag to indicate that replay events is now enabled
        /// </summary>
        public bool IsEventsEnabled { get; set; }

        /// <summary>
        /// Flag to indicate that record is running now
        /// </summary>
        public bool IsRecording { get; private set; }

        /// <summary>
        /// Current recording time = Time.time - _startTime
        /// </summary>
        public float RecordTime { get { return Time.time - _startTime; } }

        /// <summary>
        /// Current animation property
        /// </summary>
        private Animation Animation
        {
            get
            {
                if (_animation == null)
                {
                    _animation = animation;
                    _animation.playAutomatically = false;
                }
                return _animation;
            }
        }

        #endregion

        #region  Private methods
        /// <summary>
        /// Convert clip to replay
        /// </summary>
        /// <param name="replay">Replay to convert</param>
        /// <returns>Animation clip</returns>
        private AnimationClip GetAnimationClip(Replay replay)
        {
            AnimationClip clip = new AnimationClip();

            for (int i = 0; i < replay.Events.Count; i++)
            {
                clip.AddEvent(new AnimationEvent()
                {
                    time = replay.Events[i].Time,
                    functionName = "PlayEvent",
                    intParameter = i
                });
            }

            foreach (var curve in replay.Curves)
            {
                AnimationCurve animationCurve = new AnimationCurve();
                foreach (var key in curve.Keys)
                {
                    animationCurve.AddKey(key.Time, key.Value);
                }
                clip.SetCurve(curve.GameObjectPath, curve.Type, curve.PropertyName, animationCurve);
            }

            clip.EnsureQuaternionContinuity();
            return clip;
        }

        /// <summary>
        /// Check for playing or saving a replay
        /// If invalid prints information message
        /// </summary>
        /// <returns>Is ready</returns>
        private bool CheckForReplayReady()
        {
            if (IsRecording)
            {
                Debug.LogWarning("Can't play record during recording");
                return false;
            }
            if (Replay == null)
            {
                Debug.LogWarning("Replay is not setted");
                return false;
            }
            return true;
        }
        #endregion

        #region Public static methods

        /// <summary>
        /// Get relative path of transform 
        /// without top level GameObject
        /// </summary>
        /// <param name="transform">Target transform</param>
        /// <returns>Relative path</returns>
        public static string GetGameObjectPath(Transform transform)
        {
            string path = transform.name;
            while (transform.parent != null)
            {
                transform = transform.parent;
                path = transform.name + "/" + path;
            }
            path = path.Substring(path.IndexOf('/') + 1, path.Length - path.IndexOf('/') - 1);
            return path;
        }

        /// <summary>
        /// Save replay to file
        /// </summary>
        /// <param name="name">Replay name</param>
        /// <param name="replay">Replay itself</param>
        /// <param name="additionalData">Additional data in main file</param>
        /// <returns>Is save successfull</returns>
        public static bool SaveReplay<T>(string name, Replay replay, T additionalData = null) where T : class
        {
            name = CorrectName(name);
            try
            {
                using (FileStream fileStream = File.Create(Application.persistentDataPath + "/" + name + ".rpl"))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(fileStream, replay);
                }

                if (additionalData != null)
                {
                    using (FileStream fileStream = File.Create(Application.persistentDataPath + "/" + name + ".add"))
                    {
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        binaryFormatter.Serialize(fileStream, additionalData);
                    }
                }
                Debug.Log("SAVE REPLAY " + name);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>
        /// Delete replay file
        /// </summary>
        /// <param name="name">Replay name</param>
        public static void DeleteReplay(string name)
        {
            if (!CheckReplayExist(name)) return;

            name = CorrectName(name);
            File.Delete(Application.persistentDataPath + "/" + name + ".rpl");
            if (CheckReplayAdditionalDataExist(name)) File.Delete(Application.persistentDataPath + "/" + name + ".add");
            Debug.Log("DELETE REPLAY " + name);
        }

        /// <summary>
        /// Load saved replay
        /// </summary>
        /// <param name="name">Name of replay</param>
        /// <returns>Replay</returns>
        public static Replay LoadReplay(string name)
        {
            if (!CheckReplayExist(name)) return null;

            name = CorrectName(name);
            using (FileStream fileStream = File.Open(Application.persistentDataPath + "/" + name + ".rpl", FileMode.Open))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new ReplayBinder(typeof(Replay)) };
                Debug.Log("LOAD REPLAY " + name);
                return (Replay)binaryFormatter.Deserialize(fileStream);
            }
        }

        /// <summary>
        /// Load additional data
        /// </summary>
        /// <typeparam name="T">Type of additional data</typeparam>
        /// <param name="name">Name of the replay</param>
        /// <returns>Data</returns>
        public static T LoadReplayAdditionalData<T>(string name) where T : class
        {
            if (!CheckReplayAdditionalDataExist(name)) return null;

            name = CorrectName(name);
            using (FileStream fileStream = File.Open(Application.persistentDataPath + "/" + name + ".add", FileMode.Open))
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter { Binder = new ReplayBinder(typeof(T)) };
                Debug.Log("LOAD REPLAY ADDITIONAL DATA " + name);
                return (T)binaryFormatter.Deserialize(fileStream);
            }
        }

        /// <summary>
        /// Check is such replay exist
        /// </summary>
        /// <param name="name">Name of replay</param>
        /// <returns>Result of check</returns>
        public static bool CheckReplayExist(string name)
        {
            return File.Exists(Application.persistentDataPath + "/" + CorrectName(name) + ".rpl");
        }

        /// <summary>
        /// Check is such replay additional data exist
        /// </summary>
        /// <param name="name">Name of replay</param>
        /// <returns>Result of check</returns>
        public static bool CheckReplayAdditionalDataExist(string name)
        {
            return File.Exists(Application.persistentDataPath + "/" + CorrectName(name) + ".add");
        }

        /// <summary>
        /// Find all replays in persistent directory
        /// </summary>
        /// <returns>Array of replays names</returns>
        public static string[] LoadReplaysNames()
        {
            string[] files = Directory.GetFiles(Application.persistentDataPath, "*.rpl", SearchOption.TopDirectoryOnly);
            string[] names = new string[files.Length];
            for (int i = 0; i < files.Length; i++)
            {
                names[i] = Path.GetFileNameWithoutExtension(files[i]);
            }
            return names;
        }

        /// <summary>
        /// Correct replay name so it will not contains unavailable characters
        /// </summary>
        /// <param name="text">Source text</param>
        /// <returns>Corrected text</returns>
        public static string CorrectName(string text)
        {
            string result = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                if (char.IsLetterOrDigit(text[i]) || text[i] == ' ')
                {
                    result += text[i];
                }
            }
            return result;
        }
        #endregion

        #region UnityEvents

        private void Awake()
        {
            IsEventsEnabled = true;
        }

        private void OnGUI()
        {
            if (!_debug) return;
            GUI.color = new Color(0.1f, 0.1f, 0.1f);
            GUILayout.Label("Is Playing: " + IsPlaying);
            GUILayout.Label("Playing time: " + ReplayTime.ToString("F2") + "/" + ReplayLength.ToString("F2"));
        }

        private void Update()
        {
            if (_wasPlaying && !IsPlaying && ReplayTime == 0)
            {
                Stop();
                _wasPlaying = false;
                ReplayTime = ReplayLength;
            }
        }
        #endregion

        #region Public methods

        #region Recording

        /// <summary>
        /// Start recording for all BaseReplayElement children of this object
        /// </summary>
        /// <param name="framerate">Framerate to be recorded</param>
        /// <param name="startTime">Start value of replay time for continue of another replay</param>
        public void StartRecord(int framerate = 15, float startTime = 0)
        {
            if (IsRecording)
            {
                Debug.LogWarning("Record is already started");
                return;
            }
            IsRecording = true;
            _recordingReplay = new Replay();
            _replayElements = GetComponentsInChildren<BaseReplayElement>(true);
            for (int i = 0; i < _replayElements.Length; i++)
            {
                _replayElements[i].PrepareToRecord();
                _recordingReplay.Curves.AddRange(_replayElements[i].GetCurves());
            }
            Debug.Log("START RECORD");
            _startTime = Time.time - startTime;
            StartCoroutine(Record(framerate));
        }

        /// <summary>
        /// Add element manually. This method should be called only when recording is running
        /// </summary>
        /// <param name="element">Element for recording</param>
        public void AddElement(BaseReplayElement element)
        {
            System.Array.Resize(ref _replayElements, _replayElements.Length + 1);
            _replayElements[_replayElements.Length - 1] = element;
            element.PrepareToRecord();
            _recordingReplay.Curves.AddRange(element.GetCurves());
        }

        /// <summary>
        /// Add new event for recording
        /// </summary>
        /// <param name="relativePath">Relative path of GameObject on which method should be called</param>
        /// <param name="methodName">Method name</param>
        /// <param name="parameter">Parameters if it needed</param>
        public void AddEvent(string relativePath, string methodName, object parameter = null)
        {
            if (!IsRecording)
            {
                Debug.LogWarning("Cant add " + relativePath + " method " + methodName + ". Record is not started");
                return;
            }
            _recordingReplay.Events.Add(new ReplayEvent(RecordTime, relativePath, methodName, parameter));
        }

        /// <summary>
        /// Play event from this replay
        /// </summary>
        /// <param name="index">Index of event</param>
        public void PlayEvent(int index)
        {
            if (!IsEventsEnabled) return;
            if (IsRecording)
            {
                Debug.LogWarning("Can't play event during recording");
                return;
            }
            ReplayEvent replayEvent = Replay.Events[index];
            Transform target = transform.Find(replayEvent.GameObjectPath);
            if (target == null)
            {
                Debug.LogWarning("Can't play event " + replayEvent.MethodName + ". Can't find " + replayEvent.GameObjectPath);
                return;
            }
            target.SendMessage(replayEvent.MethodName, replayEvent.MethodParameter);
        }

        /// <summary>
        /// Stop record (This not automaticly save file)
        /// </summary>
        /// <returns>Result record</returns>
        public Replay StopRecord()
        {
            if (!IsRecording) return null;
            IsRecording = false;
            StopAllCoroutines();
            Debug.Log("STOP RECORD");
            return _recordingReplay;
        }
        #endregion

        #region Playing

        /// <summary>
        /// Set replay for playing
        /// </summary>
        /// <param name="replay">Pointer on replay</param>
        public void SetReplay(Replay replay)
        {
            if (Replay != null)
            {
                Animation.RemoveClip("Replay");
            }
            Replay = replay;
            if (replay == null) return;

            AnimationClip clip = GetAnimationClip(Replay);
            Animation.AddClip(clip, "Replay");
            _state = Animation["Replay"];
            Destroy(clip);
        }

        /// <summary>
        /// Play replay
        /// </summary>
        /// <param name="fromStart">True if this should play from start</param>
        public void Play(bool fromStart = false)
        {
            if (!CheckForReplayReady()) return;
            Debug.Log("PLAY REPLAY");
            if (fromStart || _state.time >= _state.length)
            {
                Animation.Stop();
            }
            Animation.Play("Replay");
            _wasPlaying = true;
        }

        /// <summary>
        /// Stop replay playing
        /// </summary>
        public void Stop()
        {
            if (!CheckForReplayReady()) return;
            Debug.Log("STOP REPLAY");
            Animation.Stop();
        }
        #endregion
        #endregion

        #region Coroutines
        private IEnumerator Record(int framerate)
        {
            float frameTime = 1f / framerate;
            while (true)
            {
                for (int i = 0; i < _replayElements.Length; i++)
                {
                    try
                    {
                        _replayElements[i].AddKey(RecordTime);
                    }
                    catch { }
                }
                yield return new WaitForSeconds(frameTime);
            }
        }
        #endregion

        /// <summary>
        /// Lets a loaded file build only the saved type and the types of its serialized fields
        /// (a Type field comes as UnitySerializationHolder), so a file from elsewhere can't build others
        /// </summary>
        private class ReplayBinder : SerializationBinder
        {
            private readonly List<Type> _types = new List<Type> { Type.GetType("System.UnitySerializationHolder") };

            public ReplayBinder(Type type)
            {
                Add(type);
            }

            private void Add(Type type)
            {
                if (type.IsArray) type = type.GetElementType();
                if (type == typeof(object) || _types.Contains(type)) return;
                _types.Add(type);
                foreach (var argument in type.GetGenericArguments()) Add(argument);
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!field.IsNotSerialized) Add(field.FieldType);
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                string assembly = new AssemblyName(assemblyName).Name;
                Type type = _types.Find(t => t.FullName == typeName && t.Assembly.GetName().Name == assembly);
                if (type == null) throw new SerializationException("A replay file can't hold " + typeName);
                return type;
            }
        }
    }
}
