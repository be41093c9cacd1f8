using System;

namespace ReplaySystem.Models
{
    /// <summary>
    /// Event for invoke during replay
    /// </summary>
    [Serializable]
    public class ReplayEvent
    {
        /// <summary>
        /// Time of event
        /// </summary>
        public float Time { get; private set; }

        /// <summary>
        /// GameObject to invoke method
        /// </summary>
        public string GameObjectPath { get; private set; }

        /// <summary>
        /// Method name to invoke
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// Method parameter
        /// </summary>
        public object MethodParameter { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="time">Time of invokation</param>
        /// <param name="gameObjectPath">Relative path of GameObject</param>
        /// <param name="methodName">Name of method to invoke</param>
        /// <param name="methodParameter">Method parameter</param>
        public ReplayEvent(float time, string gameObjectPath, string methodName, object methodParameter)
        {
            Time = time;
            GameObjectPath = gameObjectPath;
            MethodName = methodName;
            MethodParameter = methodParameter;
        }
    }
}
