/*
 * Stores a bool setting either as the int 1 or 0, or in encoded form as the text of bool.ToString.
 */
using UnityEngine;
using System;

namespace PlayerPrefsExtended
{
    /// <summary>
    /// Работа с сохранением/чтением из памяти PlayerPrefs булевых значений
    /// </summary>
    public class PlayerPrefBool : BasePlayerPref<bool>
    {
        #region Конструкторы

        /// <summary>
        /// Создать настройку
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="useCrypt">Использовать шифрование?</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        public PlayerPrefBool(string key, bool useCrypt = false, bool defaultValue = false)
            : base(key, useCrypt, defaultValue)
        { }

        #endregion

        #region Public методы

        /// <summary>
        /// Получить значение настройки из файла
        /// </summary>
        /// <returns></returns>
        public override bool GetFromFile()
        {
            if(!IsUsingCrypt)
                return PlayerPrefs.GetInt(Key, Default ? 1 : 0) == 1;

            // The lookup uses the encoded key, and the default is encoded too, so a missing entry
            // decodes to Default; Convert.ToBoolean then parses "True" or "False".
            var encryptedData = PlayerPrefs.GetString(Encrypt(Key), Encrypt(Default.ToString()));
            return Convert.ToBoolean(Decrypt(encryptedData));
        }

        /// <summary>
        /// Сохранить значение в файл памяти
        /// </summary>
        public override void Save()
        {
            // Plain and encoded values live under different keys, so switching useCrypt for the
            // same key does not see the earlier value.
            if(IsUsingCrypt)
                PlayerPrefs.SetString(Encrypt(Key), Encrypt(Value.ToString()));
            else
                PlayerPrefs.SetInt(Key, Value ? 1 : 0);

            base.Save();
        }

        #endregion
    }
}
