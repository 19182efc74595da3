// Stand-in for the ArabicSupport plugin: ArabicFixer shapes Arabic letters into their joined
// presentation forms (Unicode Arabic Presentation Forms-B) and lays the line out for a
// left-to-right renderer.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Base letter -> isolated form, and whether it also joins the next letter (dual-joining:
        // forms isolated, final, initial, medial) or only the previous one (right-joining:
        // isolated, final). Hamza (U+0621) joins neither side.
        static readonly Dictionary<char, (char iso, bool dual)> forms = new()
        {
            ['\u0621'] = ('\uFE80', false), ['\u0622'] = ('\uFE81', false), ['\u0623'] = ('\uFE83', false),
            ['\u0624'] = ('\uFE85', false), ['\u0625'] = ('\uFE87', false), ['\u0626'] = ('\uFE89', true),
            ['\u0627'] = ('\uFE8D', false), ['\u0628'] = ('\uFE8F', true), ['\u0629'] = ('\uFE93', false),
            ['\u062A'] = ('\uFE95', true), ['\u062B'] = ('\uFE99', true), ['\u062C'] = ('\uFE9D', true),
            ['\u062D'] = ('\uFEA1', true), ['\u062E'] = ('\uFEA5', true), ['\u062F'] = ('\uFEA9', false),
            ['\u0630'] = ('\uFEAB', false), ['\u0631'] = ('\uFEAD', false), ['\u0632'] = ('\uFEAF', false),
            ['\u0633'] = ('\uFEB1', true), ['\u0634'] = ('\uFEB5', true), ['\u0635'] = ('\uFEB9', true),
            ['\u0636'] = ('\uFEBD', true), ['\u0637'] = ('\uFEC1', true), ['\u0638'] = ('\uFEC5', true),
            ['\u0639'] = ('\uFEC9', true), ['\u063A'] = ('\uFECD', true), ['\u0641'] = ('\uFED1', true),
            ['\u0642'] = ('\uFED5', true), ['\u0643'] = ('\uFED9', true), ['\u0644'] = ('\uFEDD', true),
            ['\u0645'] = ('\uFEE1', true), ['\u0646'] = ('\uFEE5', true), ['\u0647'] = ('\uFEE9', true),
            ['\u0648'] = ('\uFEED', false), ['\u0649'] = ('\uFEEF', false), ['\u064A'] = ('\uFEF1', true),
        };
        // Lam followed by an alef form -> isolated lam-alef ligature (the final form is the next code).
        static readonly Dictionary<char, char> lamAlef = new()
        {
            ['\u0622'] = '\uFEF5', ['\u0623'] = '\uFEF7', ['\u0625'] = '\uFEF9', ['\u0627'] = '\uFEFB',
        };
        const char Tatweel = '\u0640';

        static bool IsArabicLetter(char c) => (c >= '\u0621' && c <= '\u064A') || (c >= '\u066E' && c <= '\u06D3');
        static bool IsMark(char c) => (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        static bool JoinsNext(char c) => c == Tatweel || (forms.TryGetValue(c, out var f) && f.dual);
        static bool JoinsPrev(char c) => c == Tatweel || (forms.TryGetValue(c, out var f) && c != '\u0621');
        static bool IsLtr(char c) => char.IsDigit(c) || (char.IsLetter(c) && !IsArabicLetter(c) && !(c >= '\uFB50' && c <= '\uFEFF'));
        static bool IsRtl(char c) => IsArabicLetter(c) || IsMark(c) || c == Tatweel || (c >= '\uFB50' && c <= '\uFEFC');

        /// <summary>Shaped text in visual order; text without Arabic letters comes back unchanged.</summary>
        public static string Fix(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            bool any = false;
            foreach (char c in text) if (IsArabicLetter(c)) { any = true; break; }
            if (!any) return text;
            var lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                bool cr = line.EndsWith('\r');
                if (cr) line = line[..^1];
                lines[i] = Layout(Shape(line)) + (cr ? "\r" : "");
            }
            return string.Join("\n", lines);
        }

        // The letter at index i joined with its neighbours (marks are transparent).
        static List<string> Shape(string s)
        {
            var units = new List<string>();   // a shaped letter with its marks, or one other character
            int Prev(int i) { do i--; while (i >= 0 && IsMark(s[i])); return i; }
            int Next(int i) { do i++; while (i < s.Length && IsMark(s[i])); return i; }
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (IsMark(c) && units.Count > 0) { units[^1] += c; continue; }
                if (!forms.ContainsKey(c)) { units.Add(c.ToString()); continue; }
                int p = Prev(i), n = Next(i);
                bool joinPrev = JoinsPrev(c) && p >= 0 && JoinsNext(s[p]);
                if (c == '\u0644' && i + 1 < s.Length && lamAlef.TryGetValue(s[i + 1], out char lig))
                {
                    units.Add(((char)(lig + (joinPrev ? 1 : 0))).ToString());
                    i++;
                    continue;
                }
                bool joinNext = JoinsNext(c) && n < s.Length && JoinsPrev(s[n]);
                var f = forms[c];
                int offset = joinPrev && joinNext ? 3 : joinNext ? 2 : joinPrev ? 1 : 0;
                units.Add(((char)(f.iso + offset)).ToString());
            }
            return units;
        }

        // Right-to-left line for a left-to-right renderer (a small part of the Unicode bidi
        // algorithm): Arabic and the neutrals around it are reversed; runs of Latin letters, and
        // numbers, keep their order; a number after Latin text joins the Latin run.
        static string Layout(List<string> units)
        {
            int n = units.Count;
            var type = new char[n];   // 'R' Arabic, 'L' Latin, 'E' number, 'N' neutral
            for (int i = 0; i < n; i++)
            {
                char c = units[i][0];
                type[i] = IsRtl(c) ? 'R' : char.IsDigit(c) ? 'E' : IsLtr(c) ? 'L' : 'N';
            }
            for (int i = 1; i + 1 < n; i++)   // one separator between digits belongs to the number: 1,000  1.5  1-2
                if (type[i] == 'N' && "+-,.:/".Contains(units[i][0]) && type[i - 1] == 'E' && type[i + 1] == 'E') type[i] = 'E';
            for (int i = 0; i < n; i++)       // % and currency signs next to a number
                if (type[i] == 'N' && "%$#\u066A".Contains(units[i][0]) && ((i > 0 && type[i - 1] == 'E') || (i + 1 < n && type[i + 1] == 'E'))) type[i] = 'E';
            char strong = 'R';
            for (int i = 0; i < n; i++)
            {
                if (type[i] == 'R' || type[i] == 'L') strong = type[i];
                else if (type[i] == 'E' && strong == 'L') type[i] = 'L';
            }
            // Left-to-right units: Latin and numbers, and neutrals with Latin on both sides.
            var ltr = new bool[n];
            for (int i = 0; i < n; i++)
            {
                if (type[i] != 'N') { ltr[i] = type[i] != 'R'; continue; }
                int j = i;
                while (j < n && type[j] == 'N') j++;
                bool l = i > 0 && type[i - 1] == 'L' && j < n && type[j] == 'L';
                for (int k = i; k < j; k++) ltr[k] = l;
                i = j - 1;
            }
            var sb = new StringBuilder();
            for (int i = n - 1; i >= 0; i--)
            {
                if (!ltr[i]) { sb.Append(Mirror(units[i])); continue; }
                int start = i;
                while (start > 0 && ltr[start - 1]) start--;
                for (int k = start; k <= i; k++) sb.Append(units[k]);
                i = start;
            }
            return sb.ToString();
        }

        static string Mirror(string u) => u switch
        {
            "(" => ")", ")" => "(", "[" => "]", "]" => "[", "{" => "}", "}" => "{", "<" => ">", ">" => "<",
            _ => u,
        };
    }
}
