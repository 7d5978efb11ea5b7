// Replacement for the SmartLocalization plug-in: only what the game calls. The game's language
// files are Resources/Language.<code>.txt beside the program, one "key=value" a line.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>Created once, on an object that survives scene loads.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                }
                return instance;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            texts.Clear();
            var path = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Language." + languageCode + ".txt");
            foreach (var line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) texts[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public string GetTextValue(string key)
        {
            string value;
            return texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
