/*
 * Base for components that show localized text. Each one registers with Sl in Awake and
 * unregisters in OnDestroy, so Sl.ChangeLanguage can push the new language into it through
 * SetValue using the key set here.
 */
using SimpleLocalization.Models;
using UnityEngine;

namespace SimpleLocalization
{
    /// <summary>
    /// Abstract localization item
    /// </summary>
    [AddComponentMenu("")]
    public abstract class SlItem : MonoBehaviour
    {
        [SerializeField]
        private string _key;
        public string LocalizationKey
        { get { return _key; } }
        [SerializeField]
        private bool _autoSetKeyValue;

        /// <summary>
        /// Called after changing current language
        /// </summary>
        /// <param name="languageId">Language id</param>
        /// <param name="key">Localization key</param>
        public abstract void SetValue(string languageId, string key);

        private void Awake()
        {
            // Text is filled right away only when the flag is set. Registration below happens
            // either way, so later language changes still update the item.
            if (enabled && _autoSetKeyValue)
            {
                SetValue(Sl.CurrentLanguage.Id, _key);
            }
            
            Sl.AddItem(this);
        }

        private void OnDestroy()
        {
            // Unregistering keeps Sl.ChangeLanguage from calling SetValue on a destroyed
            // component.
            Sl.RemoveItem(this);
        }
    }
}
