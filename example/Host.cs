using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part of a Unity player: starts the scene with the options of the command line and carries out
/// the user's command lines (see README).
/// </summary>
public static class Host
{
    public class Options
    {
        public string DataFolder = "data";
        public RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
        public string RebrandCode;
    }

    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Start(Options options)
    {
        Application.persistentDataPath = System.IO.Path.GetFullPath(options.DataFolder);
        Application.platform = options.Platform;
        Scene.RebrandCode = options.RebrandCode;
        Engine.LoadScene("Main", Scene.Build);
        Engine.Step();
    }

    /// <summary>Carries out one command line; prints and returns what it shows.</summary>
    public static string Execute(string line)
    {
        List<string> words = Tokenize(line);
        if (words.Count == 0) return "";
        string output;
        try
        {
            // The first word is the command and the rest are its arguments. A command given too
            // few arguments throws here and becomes an "error:" line.
            output = Run(words[0], words.Skip(1).ToList());
        }
        catch (Exception e)
        {
            // Reflection wraps what an invoked method or property getter throws in a
            // TargetInvocationException, so the inner message is shown when there is one. Any
            // other failure, such as a missing argument or a bad number, is reported the same way.
            output = "error: " + (e is TargetInvocationException t && t.InnerException != null ? t.InnerException.Message : e.Message);
        }
        if (!string.IsNullOrEmpty(output)) Console.WriteLine(output);
        return output;
    }

    private static string Run(string command, List<string> args)
    {
        switch (command)
        {
            case "call":
                return Call(args[0], args.Skip(1).ToList());
            case "click":
                Button button = AsComponent<Button>(Resolve(args[0]));
                // Unity's bool test also treats a destroyed button as absent. GetComponent gives
                // null when the object has no Button. Either way this is reported as text and
                // nothing is thrown.
                if (!button || !button.isActiveAndEnabled || !button.IsInteractable()) return "not clickable: " + args[0];
                button.onClick.Invoke();
                Engine.Step();
                return "";
            case "type":
                TMP_InputField input = AsComponent<TMP_InputField>(Resolve(args[0]));
                string text = string.Join(" ", args.Skip(1));
                input.text = text;
                // Assigning text does not end an edit, so onEndEdit is raised by hand with the
                // same text. Listeners then see the finished value.
                input.onEndEdit.Invoke(text);
                Engine.Step();
                return "";
            case "key":
                Input.Press(Enum.Parse<KeyCode>(args[0]));
                Engine.Step();
                return "";
            case "mouse":
                // The third value is optional and defaults to 0.
                Input.Move(Number(args[0]), Number(args[1]), args.Count > 2 ? Number(args[2]) : 0f);
                Engine.Step();
                return "";
            case "wait":
                Engine.Run(Number(args[0]));
                return "";
            case "show":
                return args[0] + " = " + Describe(Resolve(args[0]));
            case "list":
                return List(FindType(args[0]));
            case "quit":
                Application.Quit();
                return "";
            default:
                return "unknown command: " + command;
        }
    }

    #region References

    /// <summary>
    /// The invariant culture makes "0.5" parse the same whatever the system's locale is.
    /// </summary>
    private static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    private static Type FindType(string name)
    {
        Type type = AppDomain.CurrentDomain.GetAssemblies()
            .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); } })
            .Where(t => t.Name == name)
            .OrderBy(t => typeof(Component).IsAssignableFrom(t) ? 0 : 1)
            .FirstOrDefault();
        return type ?? throw new ArgumentException("no type " + name);
    }

    /// <summary>The n-th active instance of "Type#n" (default 0).</summary>
    private static object Instance(string typeRef, out Type type)
    {
        string[] parts = typeRef.Split('#');
        type = FindType(parts[0]);
        // A non-Component type has no instances, so only its static members can be read or called.
        if (!typeof(Component).IsAssignableFrom(type)) return null;
        // The index follows the order FindObjectsOfType returns, which is the order "list" prints.
        // A negative index throws IndexOutOfRange rather than this message.
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 0;
        UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(type);
        if (n >= all.Length) throw new ArgumentException("no active " + typeRef);
        return all[n];
    }

    /// <summary>Reads "Type[#n].field[.field][[i]]...".</summary>
    private static object Resolve(string reference)
    {
        string[] path = reference.Split('.');
        object value = Instance(path[0], out Type type);
        foreach (string step in path.Skip(1))
        {
            string name = step;
            int index = -1;
            int bracket = step.IndexOf('[');
            // Requiring bracket > 0 keeps the member name non-empty. Only one index is read per
            // step: "items[2]" gives name "items" and index 2, while "a[1][2]" fails to parse.
            if (bracket > 0)
            {
                name = step.Substring(0, bracket);
                index = int.Parse(step.Substring(bracket + 1).TrimEnd(']'));
            }
            // The runtime type is used so members of derived types are found. While the value is
            // null, as for a static-only type, the type from the reference is used.
            value = Member(value, value?.GetType() ?? type, name);
            if (index >= 0) value = ((IList)value)[index];
        }
        return value;
    }

    private static object Member(object target, Type type, string name)
    {
        // DeclaredOnly on each base type in turn finds private members of base classes, which one
        // lookup on the derived type would miss. At each level a field wins over a property of the
        // same name.
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
            if (p != null) return p.GetValue(target);
        }
        throw new ArgumentException("no member " + name + " in " + type.Name);
    }

    private static T AsComponent<T>(object value) where T : Component
    {
        switch (value)
        {
            // The component itself comes first, then a component of that type on the same
            // GameObject.
            case T t: return t;
            case GameObject go: return go.GetComponent<T>();
            case Component c: return c.GetComponent<T>();
            default: throw new ArgumentException("not a " + typeof(T).Name);
        }
    }

    #endregion

    #region Commands

    private static string Call(string reference, List<string> args)
    {
        // The split is at the last dot: "Panel#1.Open" targets "Panel#1" and method "Open". A
        // reference with no dot throws in Substring.
        int dot = reference.LastIndexOf('.');
        object target = Instance(reference.Substring(0, dot), out Type type);
        string name = reference.Substring(dot + 1);
        // Only overloads that can take these arguments, with every extra parameter defaulted, are
        // candidates. The one with the fewest parameters wins: with one argument, F(a) beats F(a,
        // b = 1).
        MethodInfo method = type.GetMethods(Members)
            .Where(m => m.Name == name && m.GetParameters().Length >= args.Count && m.GetParameters().Skip(args.Count).All(p => p.HasDefaultValue))
            .OrderBy(m => m.GetParameters().Length)
            .FirstOrDefault() ?? throw new ArgumentException("no method " + name + " with " + args.Count + " arguments");
        ParameterInfo[] parameters = method.GetParameters();
        // Parameters past the given arguments take their declared defaults.
        object[] values = parameters.Select((p, i) => i < args.Count ? Argument(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = method.Invoke(method.IsStatic ? null : target, values);
        Engine.Step();
        // Void methods, coroutines and tasks print nothing; their work is not waited on here.
        return method.ReturnType == typeof(void) || result is IEnumerator || result is System.Threading.Tasks.Task ? "" : Describe(result);
    }

    private static object Argument(string word, Type type)
    {
        // String is checked first so a plain word is never read as a reference.
        if (type == typeof(string)) return word;
        if (type == typeof(bool)) return bool.Parse(word);
        if (type.IsEnum) return Enum.Parse(type, word);
        if (type.IsPrimitive) return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        // Any other parameter type takes a reference. A GameObject passed for a Component
        // parameter is swapped for its component of that type.
        object value = Resolve(word);
        if (value is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
        return value;
    }

    private static string List(Type type)
    {
        var sb = new StringBuilder();
        UnityEngine.Object[] all = UnityEngine.Object.FindObjectsOfType(type);
        for (int i = 0; i < all.Length; i++)
        {
            var c = (Component)all[i];
            // All non-empty TMP texts under the object, joined, so a row can be told apart by what
            // it shows.
            string texts = string.Join(" | ", c.GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)));
            // The printed index is the n that "Type#n" takes, since both read FindObjectsOfType.
            sb.Append(type.Name).Append('#').Append(i).Append(' ').Append(c.name).Append(": ").Append(texts).Append('\n');
        }
        // With no instances this is an empty string, so nothing is printed.
        return sb.ToString().TrimEnd('\n');
    }

    private static string Describe(object value)
    {
        switch (value)
        {
            case null: return "null";
            case TMP_InputField input: return input.text;
            case TMP_Text text: return text.text;
            case Slider slider: return slider.value.ToString(CultureInfo.InvariantCulture);
            case GameObject go: return go.activeInHierarchy ? "active" : "inactive";
            case Sprite sprite: return sprite.texture.width + "x" + sprite.texture.height;
            case Behaviour b: return b.isActiveAndEnabled ? "enabled" : "disabled";
            // Unity's bool test prints "null" for a destroyed object.
            case UnityEngine.Object o: return o ? o.name : "null";
            // Numbers use the invariant culture, so 1.5 prints as "1.5".
            case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
            default: return value.ToString();
        }
    }

    private static List<string> Tokenize(string line)
    {
        var words = new List<string>();
        var current = new StringBuilder();
        bool quoted = false, any = false;
        foreach (char ch in line)
        {
            // Quotes only toggle grouping and are never kept: a"b c" gives one word "ab c". An
            // unclosed quote runs to the end of the line.
            if (ch == '"')
            {
                quoted = !quoted;
                // A quoted empty string "" still yields an empty word.
                any = true;
            }
            else if (char.IsWhiteSpace(ch) && !quoted)
            {
                if (any) words.Add(current.ToString());
                current.Clear();
                any = false;
            }
            else
            {
                current.Append(ch);
                any = true;
            }
        }
        if (any) words.Add(current.ToString());
        return words;
    }

    #endregion
}
