/*
 * Stores a float setting natively with PlayerPrefs.SetFloat, or in encoded form as the text of
 * float.ToString, which float.Parse reads back; Add changes the value in memory only.
 */
using UnityEngine;

namespace PlayerPrefsExtended
{
    /// <summary>
    /// Работа с сохранением/чтением из памяти PlayerPrefs дробных значений
    /// </summary>
    public class PlayerPrefFloat : BasePlayerPref<float>
    {
        #region Конструкторы

        /// <summary>
        /// Создать настройку
        /// </summary>
        /// <param name="key">Ключ</param>
        /// <param name="useCrypt">Использовать шифрование?</param>
        /// <param name="defaultValue">Значение по умолчанию</param>
        public PlayerPrefFloat(string key, bool useCrypt = false, float defaultValue = 0)
            : base(key, useCrypt, defaultValue)
        { }

        #endregion

        #region Public методы

        /// <summary>
        /// Получить значение настройки из файла
        /// </summary>
        /// <returns></returns>
        public override float GetFromFile()
        {
            if(!IsUsingCrypt)
                return PlayerPrefs.GetFloat(Key, Default);

            // A missing encoded entry yields the encoded Default, which decodes and parses back to
            // it; stored text that is not a number makes float.Parse throw.
            var encryptedData = PlayerPrefs.GetString(Encrypt(Key), Encrypt(Default.ToString()));
            return float.Parse(Decrypt(encryptedData));
        }

        /// <summary>
        /// Сохранить значение в файл памяти
        /// </summary>
        public override void Save()
        {
            if(IsUsingCrypt)
                PlayerPrefs.SetString(Encrypt(Key), Encrypt(Value.ToString()));
            else
                PlayerPrefs.SetFloat(Key, Value);

            base.Save();
        }

        /// <summary>
        /// Добавить значение к текущему
        /// </summary>
        /// <param name="value">Значение для добавления</param>
        public void Add(float value)
        {
            // Like Set, this does not persist, so call Save afterwards; for example, Value 1.5
            // plus Add(2) gives 3.5 in memory while the stored value stays 1.5.
            Value += value;
        }

        #endregion
    }
}
