/*
 * Stores an int setting natively with PlayerPrefs.SetInt, or encoded as its decimal text, which
 * Convert.ToInt32 reads back; Add changes the value in memory only.
 */
using System;
using UnityEngine;

namespace PlayerPrefsExtended
{
    /// <summary>
    /// Работа с сохранением/чтением из памяти PlayerPrefs целочисленных значений
    /// </summary>
    public class PlayerPrefInt : BasePlayerPref<int>
    {
        #region Конструкторы

        /// <summary>
        /// Создать настройку
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="useCrypt">Использовать шифрование?</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        public PlayerPrefInt(string key, bool useCrypt = false, int defaultValue = 0)
            : base(key, useCrypt, defaultValue)
        { }

        #endregion

        #region Public методы

        /// <summary>
        /// Получить значение настройки из файла
        /// </summary>
        /// <returns></returns>
        public override int GetFromFile()
        {
            if(!IsUsingCrypt)
                return PlayerPrefs.GetInt(Key, Default);

            // The encoded key differs from the plain one, and a missing entry falls back to the
            // encoded Default; stored text that is not an integer makes Convert.ToInt32 throw a
            // FormatException.
            var encryptedData = PlayerPrefs.GetString(Encrypt(Key), Encrypt(Default.ToString()));
            return Convert.ToInt32(Decrypt(encryptedData));
        }

        /// <summary>
        /// Сохранить значение в файл памяти
        /// </summary>
        public override void Save()
        {
            if(IsUsingCrypt)
                PlayerPrefs.SetString(Encrypt(Key), Encrypt(Value.ToString()));
            else
                PlayerPrefs.SetInt(Key, Value);

            base.Save();
        }

        /// <summary>
        /// Добавить значение к текущему
        /// </summary>
        /// <param name="value">Значение для добавления</param>
        public void Add(int value)
        {
            // Changes memory only, so a counter needs Save to persist; Value 10 plus Add(-3) gives
            // 7 while the stored value stays 10.
            Value += value;
        }

        #endregion
    }
}
