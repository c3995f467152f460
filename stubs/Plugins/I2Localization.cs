// Stand-in for the I2 Localization plug-in. LocalizationManager reads the game's terms file,
// I2Languages.csv beside the program (a CSV: the term, then one column per language name).
// CurrentLanguage starts at the language kept in the prefs store, else English (United States);
// GetTermTranslation gives the current language's text, else the English text, never null.
// Localize.SetTerm writes the translation into the TextMeshPro on its object, and a language
// change rewrites every live Localize.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        public string Term { get; private set; }

        public void SetTerm(string primary)
        {
            Term = primary;
            Apply();
        }

        internal void Apply()
        {
            // Only a TextMeshPro on the same object is written, and nothing happens if there is
            // none; I2's Localize also fills other targets, such as Unity UI's Text.
            TextMeshPro label = GetComponent<TextMeshPro>();
            if (label != null && Term != null)
                label.text = LocalizationManager.GetTermTranslation(Term);
        }
    }

    public static class LocalizationManager
    {
        public const string TermsFile = "I2Languages.csv";
        private const string LanguageKey = "I2 Language";
        private const string DefaultLanguage = "English (United States)";

        private static List<string> languages;
        private static Dictionary<string, string[]> terms;
        private static string currentLanguage;

        static LocalizationManager()
        {
            Engine.Resetting += () => currentLanguage = null;
        }

        public static string CurrentLanguage
        {
            get
            {
                if (currentLanguage == null)
                {
                    Load();
                    PrefsFile.Values.TryGetValue(LanguageKey, out object kept);
                    currentLanguage = kept is string name && languages.Contains(name) ? name : DefaultLanguage;
                }
                return currentLanguage;
            }
            set
            {
                Load();
                if (!languages.Contains(value) || value == CurrentLanguage)
                    return;
                currentLanguage = value;
                PrefsFile.Values[LanguageKey] = value;
                foreach (Localize localize in Engine.LiveComponents<Localize>())
                    localize.Apply();
            }
        }

        /// <summary>
        /// FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters and
        /// localParametersRoot have no effect here; I2 uses them to reorder right-to-left text and
        /// to fill in parameters, so right-to-left text comes back unreordered in this stub.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Load();
            if (Term == null || !terms.TryGetValue(Term, out string[] texts))
                return string.Empty;
            int column = languages.IndexOf(overrideLanguage ?? CurrentLanguage);
            if (column >= 0 && column < texts.Length && texts[column].Length > 0)
                return texts[column];
            return texts.Length > 0 ? texts[0] : string.Empty;
        }

        private static void Load()
        {
            if (terms != null)
                return;
            // Terms come from a CSV file beside the program, whereas I2 loads them from language
            // source assets in the project.
            List<List<string>> rows = ReadCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, TermsFile)));
            languages = rows[0].GetRange(1, rows[0].Count - 1);
            terms = new Dictionary<string, string[]>();
            for (int i = 1; i < rows.Count; i++)
            {
                if (rows[i].Count > 1)
                    terms[rows[i][0]] = rows[i].GetRange(1, rows[i].Count - 1).ToArray();
            }
        }

        private static List<List<string>> ReadCsv(string text)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n')
                {
                    row.Add(field.ToString().TrimEnd('\r'));
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
