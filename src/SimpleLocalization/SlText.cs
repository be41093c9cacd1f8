/*
 * Text-based SlItem that writes the looked-up string into the UI Text component on the same
 * object.
 */
using SimpleLocalization.Models;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleLocalization
{
    /// <summary>
    /// Component for localized text objects
    /// </summary>
    [RequireComponent(typeof(Text))]
    [AddComponentMenu("Simple Localization/Text")]
    public class SlText : SlItem
    {
        [SerializeField]
        private bool _useDifferentFonts;

        [SerializeField]
        private Font[] _fonts;

        /// <summary>
        /// Called after changing current language
        /// </summary>
        /// <param name="languageId">Language id</param>
        /// <param name="key">The token of translation</param>
        public override void SetValue(string languageId, string key)
        {
            // Looks up the language it is given, not necessarily the current one. A missing
            // language or key leaves the key itself as the displayed text.
            GetComponent<Text>().text = Sl.GetValue(languageId, key);
        }
    }
}
