// Stands in for the user's hand on Unity's player: typed commands tap, type, pick, toggle, answer dialogs and pickers, and show the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Two fields persist from one command to the next: the photo command reads lastPick, and pointer
/// arguments read pointer.
/// </summary>
static class commands
{
    /// <summary>
    /// Holds the second, formatted as yyyyMMddHHmmss, of the last photo answer, so the next photo
    /// command waits until the clock reads a different second.
    /// </summary>
    static string lastPick;
    /// <summary>
    /// The last screen position handed to a pointer event; it starts at (0,0), so the first pointer
    /// argument's delta equals its position.
    /// </summary>
    static Vector2 pointer;

    /// <summary>
    /// Reads until end of input or a "quit" line, skipping blank lines and lines starting with #,
    /// and echoes each command after "&gt; ".
    /// </summary>
    public static void Run(TextReader input)
    {
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "quit") return;
            // A failing command is reported, and reading goes on with the next line, so one error
            // does not end a script.
            try
            {
                Do(line);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine(e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
                Console.Error.WriteLine(e.InnerException);
            }
            catch (Exception e)
            {
                // Any other failure, such as an unknown verb, missing object, bad index or
                // unparsable number, prints "? " and the message.
                Console.WriteLine("? " + e.Message);
            }
        }
    }

    static void Do(string line)
    {
        // For example, `type panellogin._emailIF "a b"` gives the verb type and the args
        // panellogin._emailIF and "a b", with the quotes still on.
        int space = line.IndexOf(' ');
        string verb = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        List<string> args = Split(rest);
        int n;
        switch (verb)
        {
            case "tap": Tap(args); break;
            case "type":
                {
                    InputField f = (InputField)Field(args[0]);
                    // The text is taken from rest after the field path rather than from args[1],
                    // so unquoted words after the path stay together; invoking onEndEdit
                    // afterwards mimics the user leaving the field.
                    string text = Unquote(rest.Substring(args[0].Length).Trim());
                    f.text = text;
                    f.onEndEdit.Invoke(text);
                    break;
                }
            case "pick": ((Dropdown)Field(args[0])).value = int.Parse(args[1]); break;
            // Only the word "on" turns the toggle on; any other word turns it off.
            case "toggle": ((Toggle)Field(args[0])).isOn = args[1] == "on"; break;
            case "popup": if (!MNPopup.Press(Unquote(rest))) throw new Exception("no popup button " + rest); break;
            case "date": Answer(DateTime.ParseExact(rest, "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
            // The hh:mm time is added to today's date, so "14:30" answers today at 14:30.
            case "time": Answer(DateTime.Today + TimeSpan.ParseExact(rest, "hh\\:mm", CultureInfo.InvariantCulture)); break;
            // The native picker is tried first, then a pending camera pick answered with null; it
            // is an error only when neither was open.
            case "cancel": if (!NativePicker.Cancel() && !UM_Camera.AnswerPick(null)) throw new Exception("no picker open"); break;
            case "photo":
                if (!File.Exists(Unquote(rest))) throw new Exception("no file " + rest);
                // A hand takes over a second per pick, and photomanager.cs:128 names each picked photo by the second.
                while (DateTime.Now.ToString("yyyyMMddHHmmss") == lastPick) System.Threading.Thread.Sleep(50);
                if (!UM_Camera.AnswerPick(Path.GetFullPath(Unquote(rest)))) throw new Exception("no photo pick open");
                // The second is recorded after the answer, so a second photo command waits for the
                // clock to move past it.
                lastPick = DateTime.Now.ToString("yyyyMMddHHmmss");
                break;
            // "wait 5" runs exactly five frames; a missing or non-numeric count runs until idle.
            // Both wait and show return before the settle below.
            case "wait": player.Settle(int.TryParse(rest, out n) ? n : 0); return;
            case "show": Show(rest); return;
            default: throw new Exception("unknown command " + verb);
        }
        // Every acting command runs frames until the app is idle, so the next command sees its
        // effects.
        player.Settle(0);
    }

    static void Answer(DateTime value)
    {
        if (!NativePicker.Answer(value)) throw new Exception("no picker open");
    }

    // Words, or "quoted text" as one.
    static List<string> Split(string s)
    {
        var list = new List<string>();
        int i = 0;
        while (i < s.Length)
        {
            if (s[i] == ' ') { i++; continue; }
            // A quoted word ends just after its closing quote. An unclosed quote gives -1+1 = 0,
            // and a last word gives -1; both are caught below and run to the end of the string.
            int end = s[i] == '"' ? s.IndexOf('"', i + 1) + 1 : s.IndexOf(' ', i);
            if (end <= 0) end = s.Length;
            list.Add(s.Substring(i, end - i));
            i = end;
        }
        return list;
    }

    static string Unquote(string s)
    {
        // Quotes are stripped only when both ends carry one, so a lone `"` comes back unchanged.
        return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
    }

    // "Class" is the scene's object of that class (else its first live one); "Class[i]" the i-th live object.
    static Component Target(string s)
    {
        // "Class.field": the component a screen holds (e.g. its own photomanager).
        if (s.Contains(".")) return (Component)Field(s);
        int b = s.IndexOf('[');
        // A name not found in the app's assembly is looked up as a UnityEngine.UI class.
        Type t = typeof(rr_manager).Assembly.GetType(b < 0 ? s : s.Substring(0, b)) ?? typeof(Text).Assembly.GetType("UnityEngine.UI." + s);
        if (t == null) throw new Exception("no class " + s);
        // The index counts objects in the order Cells returns them; an out-of-range index throws
        // and is reported by Run.
        if (b >= 0) return Cells(t)[int.Parse(s.Substring(b + 1, s.Length - b - 2))];
        MonoBehaviour m;
        // The object registered for the scene wins over any other live object of the class.
        if (scene.objects.TryGetValue(t, out m)) return m;
        List<Component> live = Cells(t);
        if (live.Count == 0) throw new Exception("no object of " + s);
        return live[0];
    }

    // The live objects of a class, templates kept aside as prefabs not counted.
    static List<Component> Cells(Type t)
    {
        var list = new List<Component>();
        foreach (UnityEngine.Object o in PlayerHost.Live(t))
        {
            Transform r = ((Component)o).transform;
            while (r.parent != null) r = r.parent;
            if (r.name != "Prefabs") list.Add((Component)o);
        }
        return list;
    }

    // "Class.field", "Class[i].field", or "Class.field[i]" for the i-th entry of a list field (e.g. a room's photo slots).
    static object Field(string s)
    {
        // The last dot splits off the field name. Because Target calls Field when its own part
        // holds a dot, "A.b.c" reads field c of the component in A.b.
        int dot = s.LastIndexOf('.');
        string name = s.Substring(dot + 1);
        int b = name.IndexOf('[');
        Component c = Target(s.Substring(0, dot));
        // Private fields are found too, looked up on the component's runtime type.
        FieldInfo f = c.GetType().GetField(b < 0 ? name : name.Substring(0, b), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f == null) throw new Exception("no field " + s);
        // The index form casts the field to IList, so it works for arrays and lists alike.
        return b < 0 ? f.GetValue(c) : ((IList)f.GetValue(c))[int.Parse(name.Substring(b + 1, name.Length - b - 2))];
    }

    static void Tap(List<string> args)
    {
        int dot = args[0].LastIndexOf('.');
        Component c = Target(args[0].Substring(0, dot));
        string name = args[0].Substring(dot + 1);
        MethodInfo m = null;
        foreach (MethodInfo mi in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Among methods of that name with at least as many parameters as given arguments, the
            // one with the fewest wins; when two have the same count, the first found is kept.
            if (mi.Name == name && mi.GetParameters().Length >= args.Count - 1 && (m == null || mi.GetParameters().Length < m.GetParameters().Length)) m = mi;
        }
        if (m == null) throw new Exception("no method " + args[0]);
        ParameterInfo[] ps = m.GetParameters();
        object[] values = new object[ps.Length];
        // Parameters beyond the given arguments take their declared default values.
        for (int i = 0; i < ps.Length; i++) values[i] = i + 1 < args.Count ? Convert(args[i + 1], ps[i].ParameterType) : ps[i].DefaultValue;
        object r = m.Invoke(c, values);
        // A method returning an enumerator is started as a coroutine on the component, since
        // invoking it alone runs none of its body.
        if (r is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
    }

    static object Convert(string a, Type t)
    {
        if (typeof(UnityEngine.Object).IsAssignableFrom(t))
        {
            // An engine-object parameter is named by a target path, like "Class", "Class[i]" or
            // "Class.field".
            object o = a.Contains(".") ? Field(a) : Target(a);
            // A scene hands a plain Object parameter the GameObject (paneladdproject.cs:230 reads it as one).
            return t == typeof(UnityEngine.Object) && o is Component ? ((Component)o).gameObject : o;
        }
        // A pointer at "x,y" on the screen; its delta is the move from the pointer's last position.
        if (typeof(UnityEngine.EventSystems.BaseEventData).IsAssignableFrom(t))
        {
            string[] xy = Unquote(a).Split(',');
            // For example, "100,200" with the pointer at (40,50) gives the position (100,200) and
            // the delta (60,150).
            Vector2 at = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
            var e = new UnityEngine.EventSystems.PointerEventData { position = at, delta = at - pointer };
            pointer = at;
            return e;
        }
        a = Unquote(a);
        if (t == typeof(string)) return a;
        if (t == typeof(bool)) return a == "true" || a == "on";
        // Enum names are matched case-insensitively; any other type goes through ChangeType with
        // the invariant culture, so "1.5" parses the same in every locale.
        if (t.IsEnum) return Enum.Parse(t, a, true);
        return System.Convert.ChangeType(a, t, CultureInfo.InvariantCulture);
    }

    // The current panel (or Class, or each live object of Class[]): its heading, then each active Text, InputField, Dropdown and Toggle on it.
    static void Show(string what)
    {
        if (what.EndsWith("[]"))
        {
            // The class is found through entry [0], so "Class[]" throws when no live object
            // exists.
            List<Component> cells = Cells(Target(what.Substring(0, what.Length - 2) + "[0]").GetType());
            for (int i = 0; i < cells.Count; i++)
            {
                Console.WriteLine(what.Substring(0, what.Length - 2) + "[" + i + "]" + (cells[i].gameObject.activeInHierarchy ? "" : " (hidden)") + " " + string.Join(" ", Values(cells[i])));
                Widgets(cells[i].transform, cells[i].transform);
            }
            return;
        }
        // With no argument, the manager's current panel is shown.
        Component c = what.Length > 0 ? Target(what) : (Component)(rr_manager.instance == null ? null : rr_manager.instance._currentPanel);
        if (c == null)
        {
            Console.WriteLine("(no panel)");
            return;
        }
        panel p = c as panel;
        string heading = p != null && p._headingTXT != null ? p._headingTXT.text : "";
        Console.WriteLine("== " + c.name + (heading.Length > 0 ? ": " + heading : ""));
        // The component's own values are listed only when a target was named.
        if (what.Length > 0) foreach (string v in Values(c)) Console.WriteLine("  ." + v);
        Widgets(c.transform, c.transform);
    }

    static void Widgets(Transform root, Transform t)
    {
        // An inactive object hides its whole subtree, children included.
        if (!t.gameObject.activeSelf) return;
        // A name deeper than a direct child of the root is prefixed by its parent's name, for
        // example "row/Label".
        string name = t.parent == root || t == root ? t.name : t.parent.name + "/" + t.name;
        Text text = t.GetComponent<Text>();
        InputField input = t.GetComponent<InputField>();
        Dropdown dd = t.GetComponent<Dropdown>();
        Toggle toggle = t.GetComponent<Toggle>();
        panel p = root.GetComponent<panel>();
        // A dropdown's caption Text is skipped, since the dropdown's own line prints it; the panel
        // heading is skipped as already printed.
        bool caption = t.parent != null && t.parent.GetComponent<Dropdown>() != null;
        if (text != null && text.text.Length > 0 && !caption && (p == null || text != p._headingTXT)) Console.WriteLine("  " + name + ": " + text.text);
        if (input != null) Console.WriteLine("  " + name + " [input]: " + input.text);
        if (dd != null) Console.WriteLine("  " + name + " [dropdown " + dd.value + "]: " + (dd.captionText != null ? dd.captionText.text : ""));
        if (toggle != null) Console.WriteLine("  " + name + " [toggle]: " + (toggle.isOn ? "on" : "off"));
        for (int i = 0; i < t.childCount; i++) Widgets(root, t.GetChild(i));
    }

    // The simple values a class itself declares (strings, numbers, flags), as "name=value".
    static List<string> Values(Component c)
    {
        var list = new List<string>();
        // Only public fields declared on the class itself are listed; inherited fields are not.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            if (f.FieldType.IsPrimitive || f.FieldType == typeof(string)) list.Add(f.Name + "=" + System.Convert.ToString(f.GetValue(c), CultureInfo.InvariantCulture));
        }
        return list;
    }
}
