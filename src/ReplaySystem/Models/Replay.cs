using System;
using System.Collections.Generic;

namespace ReplaySystem.Models
{
    /// <summary>
    /// Replay class
    /// </summary>
    [Serializable]
    public class Replay
    {
        /// <summary>
        /// AnimationCurve for each different property
        /// </summary>
        public List<ReplayCurve> Curves { get; private set; }

        /// <summary>
        /// Events for recording
        /// </summary>
        public List<ReplayEvent> Events { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public Replay()
        {
            Curves = new List<ReplayCurve>();
            Events = new List<ReplayEvent>();
        }
    }
}
