// Stand-in for the SmartLocalization library (not available here): texts from Resources/Localization/<code>.json, a flat JSON object of key -> text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager _instance;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        static LanguageManager()
        {
            Engine.Resetting += () => _instance = null;
        }

        /// <summary>Created on first use with English loaded, when its file is there.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LanguageManager();
                    if (File.Exists(PathOf("en"))) _instance.ChangeLanguage("en");
                }

                return _instance;
            }
        }

        /// <summary>Code of the language loaded last (for the host), null before any.</summary>
        public string LoadedLanguage { get; private set; }

        public void ChangeLanguage(string languageCode)
        {
            var path = PathOf(languageCode);
            if (!File.Exists(path))
            {
                Debug.Log("LanguageManager: no language file " + path);
                return;
            }

            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            LoadedLanguage = languageCode;
        }

        /// <summary>The text for the key in the loaded language, null for an unknown key.</summary>
        public string GetTextValue(string key) =>
            key != null && _texts.TryGetValue(key, out var text) ? text : null;

        private static string PathOf(string languageCode) =>
            Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".json");
    }
}
