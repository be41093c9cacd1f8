/*
 * Stores a string setting as it is, or encoded with the base class Encrypt under the encoded key.
 */
using UnityEngine;

namespace PlayerPrefsExtended
{
    /// <summary>
    /// Работа с сохранением/чтением из памяти PlayerPrefs строковых значений
    /// </summary>
    public class PlayerPrefString : BasePlayerPref<string>
    {
        #region Конструкторы

        /// <summary>
        /// Создать настройку
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="useCrypt">Использовать шифрование?</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        public PlayerPrefString(string key, bool useCrypt = false, string defaultValue = null)
            : base(key, useCrypt, defaultValue)
        { }

        #endregion

        #region Public методы

        /// <summary>
        /// Получить значение настройки из файла
        /// </summary>
        /// <returns></returns>
        public override string GetFromFile()
        {
            if(!IsUsingCrypt)
                return PlayerPrefs.GetString(Key, Default);

            // Every read in this mode encodes Default, and Encrypt throws on a null string, so
            // give a non-null default whenever useCrypt is true.
            return Decrypt(PlayerPrefs.GetString(Encrypt(Key), Encrypt(Default)));
        }

        /// <summary>
        /// Сохранить значение в файл памяти
        /// </summary>
        public override void Save()
        {
            if(IsUsingCrypt)
                PlayerPrefs.SetString(Encrypt(Key), Encrypt(Value));
            else
                PlayerPrefs.SetString(Key, Value);

            base.Save();
        }

        #endregion
    }
}
