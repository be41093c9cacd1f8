/*
 * Holds one typed setting stored in Unity PlayerPrefs under a key. Its in-memory Value is read at
 * construction and changed through Set or Add until Save writes it. Derived types supply
 * GetFromFile and override Save to write their own type first, then call the base Save to flush
 * PlayerPrefs to disk. With IsUsingCrypt set, both the key and the value are stored as reversible
 * encoded strings instead of in plain form.
 */
using System;
using System.Text;
using UnityEngine;

namespace PlayerPrefsExtended
{
    /// <summary>
    /// Базовая работа с сохранением/чтением из памяти PlayerPrefs
    /// </summary>
    public abstract class BasePlayerPref<T>
    {
        #region Конструкторы

        /// <summary>
        /// Создать настройку
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="useCrypt">Использовать шифрование?</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        protected BasePlayerPref(string key, bool useCrypt = false, T defaultValue = default(T))
        {
            // Key, IsUsingCrypt and Default must be set before GetFromFile runs, because the
            // derived override reads all three.
            Key = key;
            IsUsingCrypt = useCrypt;
            Default = defaultValue;
            Value = GetFromFile();
        }

        #endregion

        #region Public свойства

        public string Key
        {
            get;
            protected set;
        }

        public T Value
        {
            get;
            protected set;
        }

        public T Default
        {
            get;
            protected set;
        }

        public bool IsUsingCrypt
        {
            get;
            private set;
        }

        #endregion

        #region Public методы

        /// <summary>
        /// Получить значение настройки из файла
        /// </summary>
        /// <returns></returns>
        public abstract T GetFromFile();

        /// <summary>
        /// Установить значение без сохранения
        /// </summary>
        /// <param name="value">Новое значение</param>
        public virtual void Set(T value)
        {
            // Changes only memory; Revert reloads the stored value and drops this one, while Save
            // persists it.
            Value = value;
        }

        /// <summary>
        /// Вернуть значение из файла памяти
        /// </summary>
        public void Revert()
        {
            Value = GetFromFile();
        }

        /// <summary>
        /// Сохранить значение в файл памяти
        /// </summary>
        public virtual void Save()
        {
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Установить значение и сохранить его
        /// </summary>
        /// <param name="value">Новое значение</param>
        public void SetAndSave(T value)
        {
            Set(value);
            Save();
        }

        /// <summary>
        /// Зашифровать строку
        /// </summary>
        /// <param name="plainText">Исходная строка</param>
        /// <returns></returns>
        public static string Encrypt(string plainText)
        {
            // Encodes UTF-8 bytes as Base64, reverses the bytes of that text, and encodes them as
            // Base64 again; for example, "a" becomes "YQ==", then "==QY", then "PT1RWQ==". A null
            // input throws.
            var bytes = Encoding.UTF8.GetBytes(plainText);
            plainText = Convert.ToBase64String(bytes);
            bytes = Encoding.UTF8.GetBytes(plainText);
            Array.Reverse(bytes);
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Расшифровать строку
        /// </summary>
        /// <param name="base64EncodedData">Зашифрованная строка</param>
        /// <returns></returns>
        public static string Decrypt(string base64EncodedData)
        {
            // Undoes Encrypt step by step; input that is not Base64 makes Convert.FromBase64String
            // throw a FormatException.
            var bytes = Convert.FromBase64String(base64EncodedData);
            Array.Reverse(bytes);
            base64EncodedData = Encoding.UTF8.GetString(bytes);
            bytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(bytes);
        }

        #endregion
    }
}
