// Library replacement: SmartLocalization's LanguageManager; texts come from the Resources text file "Localization/en" (a JSON object of key to text).
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

    public class LanguageManager
    {
        public const string ResourcePath = "Localization/en";

        static LanguageManager s_instance;

        readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public static bool HasInstance { get { return s_instance != null; } }
        public static LanguageManager Instance { get { return s_instance ?? (s_instance = new LanguageManager()); } }

        LanguageManager()
        {
            var asset = Resources.Load<TextAsset>(ResourcePath);
            if (asset == null)
                Debug.LogWarning("[LanguageManager] no Resources/" + ResourcePath + ": keys stand for their texts");
            else
                _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text) ?? _texts;
        }

        /// <summary>The text of the key, or the key itself when the file has none.</summary>
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : key;
        }
    }
}
