// Stand-in for I2.Loc.LocalizationManager (the I2 Localization package), written for this project's
// callers: the current language and the translation of terms. The terms come from a JSON file that
// maps each term to its texts by language:
//   { "Menu/Settings": { "English": "Settings", "French": "Paramètres" }, ... }
// read from Resources/I2Languages.json (Resources.Load) on first use, or from the file given to
// LoadTerms. The current language starts as English.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, Dictionary<string, string>> terms;

        public static string CurrentLanguage { get; set; } = "English";

        /// <summary>Host API: reads the terms from a JSON file of the form above.</summary>
        public static void LoadTerms(string jsonPath)
        {
            terms = Parse(File.ReadAllText(jsonPath));
        }

        public static List<string> GetTermsList()
        {
            return Terms().Keys.ToList();
        }

        /// <summary>The term's text in the given language (the current one by default), or null if there is none.</summary>
        public static string GetTranslation(string Term, string overrideLanguage = null)
        {
            Dictionary<string, string> texts;
            string text;
            if (Term == null || !Terms().TryGetValue(Term, out texts))
            {
                return null;
            }
            return texts.TryGetValue(overrideLanguage ?? CurrentLanguage, out text) ? text : null;
        }

        private static Dictionary<string, Dictionary<string, string>> Terms()
        {
            if (terms == null)
            {
                TextAsset file = Resources.Load<TextAsset>("I2Languages");
                terms = file == null ? new Dictionary<string, Dictionary<string, string>>() : Parse(file.text);
            }
            return terms;
        }

        private static Dictionary<string, Dictionary<string, string>> Parse(string json)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(json)
                ?? new Dictionary<string, Dictionary<string, string>>();
        }
    }
}
