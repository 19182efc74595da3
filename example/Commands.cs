// The host's command loop: each typed line becomes what the engine would get from a player's
// taps, keys and typing, followed by half a second of frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Turns one typed command into what a player's input would cause. Run picks the verb and hands
    /// the rest of the line to one helper, and it reports every result or error to the same writer.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// Printed unchanged by "help". Each line names a verb that the switch in Run handles, so a
        /// new verb needs a line here as well.
        /// </summary>
        const string Help =
@"call Type.Method [args]  what a button bound to that method does
click path               a tap on that object (its button's onClick, OnClick to its behaviours)
set path value           a typed or slid value on the UIInput, UISlider or UIToggle there
key Name                 a key down for one frame (Escape, ...)
wait seconds             runs frames for that long
show [path]              the active objects under path, with label texts, sprites and alpha
answer yes|no|rated|remind|declined   the next native dialog's answer
offline on|off           internet reachability
help                     this list
quit                     ends the program";

        /// <summary>
        /// Given by the caller. Help, show listings, notes on disabled buttons and all error
        /// messages go only here.
        /// </summary>
        readonly TextWriter output;

        public Commands(TextWriter output) { this.output = output; }

        /// <summary>Runs one command line and the half second after it; false after quit.</summary>
        public bool Run(string line)
        {
            // Trimming first means a blank line or a "#" comment line returns true at once, with
            // no frames run.
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            // The line splits into at most two parts, so the rest keeps its inner spaces. For
            // example, "set Main Menu/Name x" gives the verb "set" and the rest "Main Menu/Name
            // x". Only the verb is lower-cased.
            string[] words = line.Split(new[] { ' ' }, 2);
            string verb = words[0].ToLowerInvariant(), rest = words.Length > 1 ? words[1].Trim() : "";
            try
            {
                switch (verb)
                {
                    // Quit returns before Engine.Run, so no frames follow it.
                    case "quit": return false;
                    case "help": output.WriteLine(Help); return true;
                    case "call": Call(rest); break;
                    case "click": Click(rest); break;
                    case "set": SetValue(rest); break;
                    // Case-insensitive, so "escape" gives KeyCode.Escape. An unknown name throws,
                    // and the catch below reports it.
                    case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
                    // The invariant culture makes "0.5" parse the same on every machine locale.
                    case "wait": Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); break;
                    case "show": Show(rest); return true;
                    case "answer": MobileNativeDialog.Answer((MNDialogResult)Enum.Parse(typeof(MNDialogResult), rest, true)); break;
                    // Any word but "on" makes the internet reachable, so "offline off" and
                    // "offline x" both restore it.
                    case "offline": Engine.Reachable = rest != "on"; break;
                    default: output.WriteLine("unknown command: " + verb + " (help lists them)"); return true;
                }
            }
            catch (Exception e)
            {
                // A method run through reflection has its exception wrapped in
                // TargetInvocationException, so the inner message is shown instead. A failed
                // command still gets the half second of frames below.
                output.WriteLine("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
            }
            Engine.Run(0.5f);
            return true;
        }

        /// <summary>
        /// Splits on spaces and takes the last dot as the divider, so "A.B.Run 3" gives type "A.B",
        /// method "Run" and one argument. Text with no dot makes Substring throw, and Run reports
        /// that as an error.
        /// </summary>
        void Call(string text)
        {
            string[] words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int dot = words[0].LastIndexOf('.');
            string typeName = words[0].Substring(0, dot), methodName = words[0].Substring(dot + 1);
            // Only the assembly holding GlobalGameObject is searched. The first type whose short
            // or full name matches wins.
            Type type = typeof(GlobalGameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName)
                ?? throw new Exception("no type " + typeName);
            string[] args = words.Skip(1).ToArray();
            // Takes the first public method by that name that can accept this many words. For
            // example, Run(int a, int b = 2) accepts one word, and b then gets its default at the
            // loop below. Overloads are tried in GetMethods order, not by best fit.
            MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Length && m.GetParameters().Length >= args.Length)
                ?? throw new Exception("no method " + words[0] + " taking " + args.Length + " argument(s)");
            object target = null;
            if (!method.IsStatic)
            {
                // The instance method runs on whatever object FindObjectOfType returns. If none is
                // active, Run reports an error.
                target = UnityEngine.Object.FindObjectOfType(type);
                if (target == null) throw new Exception("no active " + typeName);
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            method.Invoke(target, values);
        }

        /// <summary>
        /// Enums parse case-insensitively and strings pass through unchanged. Everything else goes
        /// through ChangeType with the invariant culture. A nullable parameter converts to its
        /// underlying type, so an int? parameter accepts "3".
        /// </summary>
        static object Convert(string text, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(string)) return text;
            return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture);
        }

        void Click(string path)
        {
            GameObject go = Kit.Find(path) ?? throw new Exception("nothing active at " + path);
            // The object must be active through all of its parents, not just present.
            if (!go.activeInHierarchy) throw new Exception(path + " is not active");
            UIButton button = go.GetComponent<UIButton>();
            // A disabled button runs neither onClick nor OnClick, just as a real tap would not.
            if (button != null && !button.isEnabled) { output.WriteLine("(disabled) " + path); return; }
            RaycastHit hit = new RaycastHit();
            // A BoxCollider is added when the object has no collider, so UICamera.lastHit always
            // names this object. The added collider stays on the object.
            hit.collider = go.GetComponent<Collider>() ?? go.AddComponent<BoxCollider>();
            UICamera.lastHit = hit;
            if (button != null)
            {
                // UIButton.current is set while the onClick delegates run, so they can read the
                // button. The finally clears it even if a delegate throws.
                UIButton.current = button;
                try { EventDelegate.Execute(button.onClick); }
                finally { UIButton.current = null; }
            }
            // Sent after onClick, so the button's delegates run before the behaviours' OnClick.
            Engine.Send(go, "OnClick");
        }

        void SetValue(string text)
        {
            // The last space divides path from value, so a path may contain spaces but a value may
            // not. For example, "Settings Menu/Pages/Settings/Music 0.3" gives the value "0.3".
            int space = text.LastIndexOf(' ');
            string path = text.Substring(0, space), value = text.Substring(space + 1);
            GameObject go = Kit.Find(path) ?? throw new Exception("nothing active at " + path);
            UIInput input = go.GetComponent<UIInput>();
            UIProgressBar bar = go.GetComponent<UIProgressBar>();
            UIToggle toggle = go.GetComponent<UIToggle>();
            // Typing "" (two quotes) stands for an empty text, because an empty value can't follow
            // the last space. UISlider derives from UIProgressBar, so the bar branch also covers
            // sliders. A toggle is on only for "on", "true" or "1".
            if (input != null) input.value = value == "\"\"" ? "" : value;
            else if (bar != null) bar.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
            else if (toggle != null) toggle.value = value == "on" || value == "true" || value == "1";
            else throw new Exception("no input, slider or toggle at " + path);
        }

        void Show(string path)
        {
            if (path.Length == 0)
            {
                // With no path, every root that is active itself is printed.
                foreach (GameObject root in Engine.Roots().Where(r => r.activeSelf)) Print(root.transform, 0);
                return;
            }
            GameObject go = Kit.Find(path) ?? throw new Exception("nothing active at " + path);
            Print(go.transform, 0);
        }

        /// <summary>
        /// Prints depth first with two spaces per level. Newlines in a label print as \n, so each
        /// object stays on one line. Alpha appears only below 1, with up to two decimals, so 0.333
        /// prints as "0.33".
        /// </summary>
        void Print(Transform t, int depth)
        {
            // Checks each object's own flag and returns before its children, so nothing under an
            // inactive object prints.
            if (!t.gameObject.activeSelf) return;
            string line = new string(' ', depth * 2) + t.name;
            UILabel label = t.GetComponent<UILabel>();
            UISprite sprite = t.GetComponent<UISprite>();
            UIRect rect = t.GetComponent<UIRect>();
            UIButton button = t.GetComponent<UIButton>();
            if (label != null) line += "  \"" + label.text.Replace("\n", "\\n") + "\"";
            if (sprite != null && !string.IsNullOrEmpty(sprite.spriteName)) line += "  [" + sprite.spriteName + "]";
            if (rect != null && rect.alpha < 1) line += "  (alpha " + rect.alpha.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + ")";
            if (button != null && !button.isEnabled) line += "  (disabled)";
            output.WriteLine(line);
            foreach (Transform child in t) Print(child, depth + 1);
        }
    }
}
