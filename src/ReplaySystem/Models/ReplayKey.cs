using System;

namespace ReplaySystem.Models
{
    /// <summary>
    /// Replay curve key for the current property
    /// </summary>
    [Serializable]
    public struct ReplayKey
    {
        /// <summary>
        /// Time of key event
        /// </summary>
        public float Time;

        /// <summary>
        /// Value of key event
        /// </summary>
        public float Value;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="time">Key time</param>
        /// <param name="value">Key value</param>
        public ReplayKey(float time, float value)
        {
            Time = time;
            Value = value;
        }
    }
}
