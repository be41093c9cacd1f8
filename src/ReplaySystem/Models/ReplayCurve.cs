/*
 * Describes one recorded property by object path, component type and property name, and collects
 * its samples as ReplayKey entries taken through a getter delegate.
 */
using System;
using System.Collections.Generic;
using ReplaySystem.Models;

namespace ReplaySystem.Models
{
    /// <summary>
    /// Данные кривой анимации (пути к объекту, типу компонента и его свойства)
    /// </summary>
    [Serializable]
    public class ReplayCurve
    {
        /// <summary>
        /// Not serialized, so only a curve built with the four-argument constructor can record; on
        /// a curve made by the parameterless constructor it is null and AddKey throws a
        /// NullReferenceException.
        /// </summary>
        [NonSerialized]
        private Func<float> _getter;

        public ReplayCurve()
        {
            Keys = new List<ReplayKey>();
        }

        public ReplayCurve(string gameObjectPath, Type type, string propertyName, Func<float> getter)
            :this()
        {
            GameObjectPath = gameObjectPath;
            Type = type;
            PropertyName = propertyName;

            _getter = getter;
        }

        public string GameObjectPath
        {
            get;
            private set;
        }

        public Type Type
        {
            get;
            private set;
        }

        public string PropertyName
        {
            get;
            private set;
        }

        public List<ReplayKey> Keys
        {
            get;
            private set;
        }

        /// <summary>
        /// Добавить ключ кадра анимации
        /// </summary>
        /// <param name="time"></param>
        public void AddKey(float time)
        {
            // Keys are appended in call order, so their times stay ordered only if callers pass
            // increasing times.
            Keys.Add(new ReplayKey(time, _getter()));
        }
    }
}
