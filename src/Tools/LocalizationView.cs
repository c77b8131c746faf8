/*
 * Fills one UI Text with the localized value of its key when the component starts.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

namespace Fennolix.Tools
{
    public class LocalizationView : MonoBehaviour
    {
        [SerializeField] private LocalizationPair _localizationPair;

        private void Start()
        {
            // This runs only once, so a language switched later is not shown.
            _localizationPair.Text.text = LanguageManager.Instance.GetTextValue(_localizationPair.Key);
        }

        [System.Serializable]
        public class LocalizationPair
        {
            public Text Text;
            public string Key;
        }
    }

}
