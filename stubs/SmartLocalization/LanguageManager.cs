// Replacement for the SmartLocalization plugin's LanguageManager (the plugin is not here): answers the
// game's texts from its language file, Data/Language.en.txt (one key=text a line, English), read from
// Application.dataPath on first use.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

        /// <summary>The language file's name in Application.dataPath.</summary>
        public const string FileName = "Language.en.txt";

        static LanguageManager instance;

        /// <summary>Called with the manager when the language changes (the file holds one language).</summary>
        public ChangeLanguageEventHandler OnChangeLanguage;

        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        static LanguageManager()
        {
            EngineHost.Resetting += () => instance = null;
        }

        /// <summary>Reads the file: each line is a key, '=' and its text (all that follows the first '=');
        /// blank lines and lines starting with '#' are skipped.</summary>
        LanguageManager()
        {
            foreach (string line in File.ReadAllLines(Path.Combine(Application.dataPath, FileName)))
            {
                int eq = line.IndexOf('=');
                if (line.StartsWith("#") || eq < 0) continue;
                texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1);
            }
        }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null) instance = new LanguageManager();
                return instance;
            }
        }

        /// <summary>The key's text; a key the file lacks is logged and answers the empty string.</summary>
        public string GetTextValue(string key)
        {
            string text;
            if (key != null && texts.TryGetValue(key, out text)) return text;
            Debug.LogError("LanguageManager: no text for the key " + key);
            return string.Empty;
        }
    }
}
