/*
 * Stores one language's key-to-text table and answers lookups from it, including choosing a plural
 * form by number. A missing key logs a warning and returns the key itself, so callers always get a
 * string back.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SimpleLocalization.Models
{
    /// <summary>
    /// Contains language info and values
    /// </summary>
    public class SlLanguage
    {
        private readonly Dictionary<string, string> _data = new Dictionary<string, string>();

        /// <summary>
        /// Language id
        /// </summary>
        public string Id { get; private set; }
        /// <summary>
        /// Language name
        /// </summary>
        public string Name { get; private set; }

        public SlLanguage(string id, string name = null)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Get list of language keys
        /// </summary>
        /// <returns>List of all language keys</returns>
        public List<string> GetKeys()
        {
            // Returns a copy of the keys; changing the list does not change the table.
            List<string> result = new List<string>();
            foreach (var key in _data.Keys)
            {
                result.Add(key);
            }
            return result;
        }
        /// <summary>
        /// Get language value by key
        /// </summary>
        /// <param name="key">Value key</param>
        /// <returns>Return value</returns>
        public string GetValue(string key)
        {
            if (!_data.ContainsKey(key))
            {
                Debug.LogWarning("Language " + Id + " doesn't contain key " + key);
                return key;
            }

            return _data[key];
        }
        
        /// <summary>
        /// Forms are stored as "many,one,few". Using Abs makes negative counts choose like positive
        /// ones: -3 % 100 is -3, mod10 is -3, and its Abs is 3.
        /// </summary>
        public string GetValue(string key, int number)
        {
            if (!_data.ContainsKey(key))
            {
                Debug.LogWarning("Language " + Id + " doesn't contain key " + key);
                return key;
            }
            
            // Every comma separates forms here, so in this overload a form cannot itself contain a
            // comma.
            string[] forms = _data[key].Split(',');
            
            int mod100 = number % 100;
            int mod10 = mod100 % 10;
            // The 5–20 check on the last two digits comes before the last-digit checks. So 11 and
            // 112 take form 0, 21 and 101 take form 1, and 3, 22 and 104 take form 2. A count
            // ending in 0 takes form 0, as does any count when only one form exists. A missing
            // third form also falls back to form 0.
            if (forms.Length == 1 || 
                Mathf.Abs(mod10) == 0 ||
                (Mathf.Abs(mod100) >= 5 && Mathf.Abs(mod100) < 21))
                return forms[0];
            else if (Mathf.Abs(mod10) == 1 && forms.Length > 1)
                return forms[1];
            else if (Mathf.Abs(mod10) > 1 && Mathf.Abs(mod10) < 5 & forms.Length > 2)
                return forms[2];
            else
                return forms[0];
        }
        
        /// <summary>
        /// Change or add value
        /// </summary>
        /// <param name="key">Value key</param>
        /// <param name="value">Changing value</param>
        public void SetValue(string key, string value)
        {
            if (!_data.ContainsKey(key))
                _data.Add(key, value);
            else
                _data[key] = value;
        }
        /// <summary>
        /// Remove value from language by key
        /// </summary>
        /// <param name="key">Value key</param>
        public void RemoveKey(string key)
        {
            if (_data.ContainsKey(key))
                _data.Remove(key);
        }
    }
}
