// Stand-in for I2 Localization (namespace I2.Loc): LocalizationManager reads the game's terms file
// (Resources/I2Languages.csv: a header "Term,<language>,...", then one row a term) and answers
// translations in the current language; Localize writes its term's translation to the UILabel on
// its object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> languages;
        static Dictionary<string, string[]> terms;
        static string current;

        /// <summary>The language translations are answered in; only a known language is taken.</summary>
        public static string CurrentLanguage
        {
            get { Load(); return current; }
            set { Load(); if (value != null && languages.Contains(value)) current = value; }
        }

        /// <summary>When true, Localize shapes what it writes with ArabicFixer.</summary>
        public static bool IsRight2Left { get; set; }

        public static List<string> GetAllLanguages() { Load(); return new List<string>(languages); }

        /// <summary>The term's text in the current language; null for an unknown term or an empty cell.</summary>
        public static string GetTermTranslation(string term)
        {
            Load();
            if (term == null || current == null || !terms.TryGetValue(term, out var row)) return null;
            int column = languages.IndexOf(current);
            return column < row.Length && row[column].Length > 0 ? row[column] : null;
        }

        /// <summary>Refreshes every enabled Localize (disabled ones refresh when enabled).</summary>
        public static void LocalizeAll()
        {
            foreach (var localize in Localize.live.ToArray())
                if (localize != null) localize.Refresh();
        }

        static void Load()
        {
            if (terms != null) return;
            languages = new List<string>();
            terms = new Dictionary<string, string[]>();
            string text = (Resources.Load("I2Languages") as TextAsset)?.text;
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (text == null && File.Exists(path)) text = File.ReadAllText(path);
            if (text == null) return;
            var rows = ParseCsv(text.TrimStart('\uFEFF'));
            if (rows.Count == 0) return;
            for (int i = 1; i < rows[0].Count; i++) languages.Add(rows[0][i]);
            for (int r = 1; r < rows.Count; r++)
            {
                var row = rows[r];
                if (row.Count == 0 || row[0].Length == 0) continue;
                terms[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
            }
            current = languages.Count > 0 ? languages[0] : null;
        }

        // RFC 4180: quoted fields may hold commas, doubled quotes and line breaks.
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, any = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"') field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                    else quoted = false;
                }
                else if (c == '"') { quoted = true; any = true; }
                else if (c == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                    if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
                    row = new List<string>(); field.Clear(); any = false;
                }
                else field.Append(c);
            }
            if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
            return rows;
        }
    }

    /// <summary>Keeps a label's text in the current language.</summary>
    public class Localize : MonoBehaviour
    {
        internal static readonly List<Localize> live = new();

        /// <summary>The term shown (the host may set it as a scene would).</summary>
        public string Term;

        public void SetTerm(string primary) { Term = primary; Refresh(); }

        /// <summary>The secondary term (a font in I2) is not used here.</summary>
        public void SetTerm(string primary, string secondary) => SetTerm(primary);

        void OnEnable() { if (!live.Contains(this)) live.Add(this); Refresh(); }
        void OnDisable() => live.Remove(this);
        void Start() => Refresh();

        /// <summary>Writes the translation to the label; with no translation the label keeps its text.</summary>
        internal void Refresh()
        {
            string text = LocalizationManager.GetTermTranslation(Term);
            var label = GetComponent<UILabel>();
            if (string.IsNullOrEmpty(text) || label == null) return;
            label.text = LocalizationManager.IsRight2Left ? ArabicSupport.ArabicFixer.Fix(text) : text;
        }
    }
}
