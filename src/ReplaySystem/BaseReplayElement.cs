/*
 * Base for components that record property curves for a replay: subclasses register curves in
 * PrepareToRecord, and each AddKey call samples every registered curve at the same time stamp.
 */
using System;
using UnityEngine;
using ReplaySystem.Models;

namespace ReplaySystem {
    /// <summary>
    /// An empty menu path keeps this abstract base out of the Add Component menu.
    /// </summary>
    [AddComponentMenu("")]
    public abstract class BaseReplayElement : MonoBehaviour
    {
        private ReplayCurve[] _curves = new ReplayCurve[0];

        protected virtual void Awake()
        { }

        public virtual void PrepareToRecord()
        { }

        /// <summary>
        /// новый кадр анимации для всех кривых анимации
        /// </summary>
        /// <param name="time"></param>
        public void AddKey(float time)
        {
            for(int i = 0; i < _curves.Length; i++)
                _curves[i].AddKey(time);
        }

        /// <summary>
        /// Получить все кривые анимации
        /// </summary>
        /// <returns></returns>
        public ReplayCurve[] GetCurves()
        {
            return _curves;
        }

        /// <summary>
        /// Добавить кривую анимации
        /// </summary>
        /// <param name="curve"></param>
        public void AddCurve(ReplayCurve curve)
        {
            if(curve == null)
                return;

            // Grows the array by one per curve, copying the old entries, and ignores null curves;
            // GetCurves hands out this same array.
            Array.Resize(ref _curves, _curves.Length + 1);
            _curves[_curves.Length - 1] = curve;
        }
    }
}
