// Replacement for the Lean Localization package (not served by any registry here): only the members
// the game calls. The phrases are the game's data, one file a language in src/Localization, copied
// beside the build output; each line is Name=text, and "\n" in a text is a line break.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Lean.Localization
{
    public static class LeanLocalization
    {
        const string LanguageKey = "LeanLocalization.CurrentLanguage";
        static readonly Dictionary<string, Dictionary<string, string>> phrases = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>"English" until another is chosen; a new choice is saved and every text re-translated.</summary>
        public static string CurrentLanguage {
            get { return PlayerPrefs.GetString(LanguageKey, "English"); }
            set {
                PlayerPrefs.SetString(LanguageKey, value);
                foreach (LeanLocalizedText text in UnityEngine.Object.FindObjectsOfType<LeanLocalizedText>())
                    text.UpdateLocalization();
            }
        }

        /// <summary>The phrase in the current language, or null when it has none.</summary>
        public static string GetTranslationText(string phraseName)
        {
            Phrases(CurrentLanguage).TryGetValue(phraseName ?? "", out string text);
            return text;
        }

        static Dictionary<string, string> Phrases(string language)
        {
            if (phrases.TryGetValue(language, out Dictionary<string, string> table)) return table;
            table = new Dictionary<string, string>();
            string file = Path.Combine(AppContext.BaseDirectory, "Localization", language + ".txt");
            if (File.Exists(file)) {
                foreach (string line in File.ReadAllLines(file)) {
                    int eq = line.IndexOf('=');
                    if (line.StartsWith("#") || eq <= 0) continue;
                    table[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
            }
            return phrases[language] = table;
        }
    }

    /// <summary>Shows its phrase in the Text on the same object.</summary>
    public class LeanLocalizedText : MonoBehaviour
    {
        string phraseName;

        public string PhraseName {
            get { return phraseName; }
            set {
                phraseName = value;
                UpdateLocalization();
            }
        }

        void OnEnable() { UpdateLocalization(); }

        public void UpdateLocalization()
        {
            string text = LeanLocalization.GetTranslationText(phraseName);
            if (text != null) GetComponent<Text>().text = text;
        }
    }
}
