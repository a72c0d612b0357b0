/*
 * Runs a scene from typed command lines and reports what it shows. The constructor points the
 * application's data paths at a given folder, resets the player loop, builds the scene and runs
 * one frame. Execute hands each line to Command, which finds objects by path or unique name
 * through Resolve and drives their UI components, reflected handlers, mouse, keys or game time.
 * After click, type, call and key it runs one more frame. A static quit hook marks the current
 * Host through s_Current, and once HasQuit is set no further frames run. Show walks the active
 * objects and prints one line for each visible state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the host's part of Unity: sets the application's paths and version, builds and activates the
/// scene, runs frames, and carries out the user's commands (see README).
/// </summary>
public class Host
{
    /// <summary>
    /// Written to Application.version when a Host is built.
    /// </summary>
    public const string c_Version = "1.0.0";
    /// <summary>
    /// Game time each frame advances; Wait turns seconds into a frame count with it, so "wait 0.5"
    /// runs about 30 frames.
    /// </summary>
    public const float c_FrameSeconds = 1 / 60f;

    /// <summary>
    /// The instance the static quit hook marks; each new Host replaces it.
    /// </summary>
    private static Host s_Current;

    /// <summary>Real milliseconds each frame takes (frames also wait for sockets and the microphone).</summary>
    public int FrameSleepMs { get; set; }
    /// <summary>
    /// Set only by the quitting hook; once true, Wait stops looping and Execute runs no extra
    /// frame.
    /// </summary>
    public bool HasQuit { get; private set; }

    /// <summary>
    /// A static constructor runs once per type, so this single subscription serves every Host by
    /// reading s_Current when the event fires.
    /// </summary>
    static Host() => Application.quitting += () => { if (s_Current != null) s_Current.HasQuit = true; };

    /// <summary>Builds the scene with its data under <paramref name="dataFolder"/> and runs its first frame.</summary>
    public Host(string dataFolder, int frameSleepMs)
    {
        // Assigned before the scene is built, so a quit raised during Build or the first frame
        // marks this instance.
        s_Current = this;
        FrameSleepMs = frameSleepMs;
        // Version and paths are set before Scene.Build, so scripts that run in the first frame
        // already see them.
        Application.version = c_Version;
        Application.persistentDataPath = Path.Combine(dataFolder, "persistent");
        Application.streamingAssetsPath = Path.Combine(dataFolder, "streaming");
        // CreateDirectory does nothing when the folder already exists, so reusing a data folder
        // keeps its files.
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.streamingAssetsPath);
        // Resources are read from the program's own directory, not from the data folder.
        Resources.Root = Path.Combine(AppContext.BaseDirectory, "Resources");
        // Reset comes before Build, and Frame comes after it, so the first frame runs the newly
        // built roots.
        PlayerLoop.Reset();
        Scene.Build();
        Frame();
    }

    public void Frame()
    {
        // Sleep follows the frame; a zero or negative FrameSleepMs runs frames back to back.
        PlayerLoop.RunFrame(c_FrameSeconds);
        if (FrameSleepMs > 0) Thread.Sleep(FrameSleepMs);
    }

    /// <summary>Runs frames for this much game time, or until the program quits.</summary>
    private void Wait(float seconds)
    {
        // The bound is recomputed on every pass, and HasQuit is checked each time, so a quit stops
        // the wait early; zero or negative seconds run no frames.
        for (int i = 0; i < Math.Ceiling(seconds / c_FrameSeconds) && !HasQuit; i++) Frame();
    }

    /// <summary>Carries out one command line; returns what it prints. Each input takes its own frame.</summary>
    public string Execute(string line)
    {
        // The extra frame still runs when the command returned an error, because only the raw line
        // is tested.
        string output = Command(line);
        // \b keeps longer words such as "clicker" from matching, and ^\s* allows leading spaces.
        if (!HasQuit && Regex.IsMatch(line, @"^\s*(click|type|call|key)\b")) Frame();   // set and mouse belong to the drag whose handler follows
        return output;
    }

    private string Command(string line)
    {
        // Split at the first space only: the first word is the command (case-sensitive) and the
        // remainder is its argument.
        var parts = line.Trim().Split(' ', 2);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        try
        {
            switch (parts[0])
            {
                // A blank line is a no-op with no output.
                case "": return "";
                case "click":
                    // A non-interactable button is silently left alone and still prints nothing.
                    var button = Resolve(rest).GetComponent<Button>() ?? throw new ArgumentException("no button at " + rest);
                    if (button.interactable) button.onClick.Invoke();
                    return "";
                case "type":
                    // The first word is the field's path or name; everything after it, spaces
                    // included, becomes the text. "type Name" with nothing after it clears the
                    // field.
                    var typeArgs = rest.Split(' ', 2);
                    var input = Resolve(typeArgs[0]).GetComponent<InputField>() ?? throw new ArgumentException("no input field at " + typeArgs[0]);
                    input.text = typeArgs.Length > 1 ? typeArgs[1] : "";
                    // onEndEdit is raised with the new text, as if the user had finished editing.
                    input.onEndEdit.Invoke(input.text);
                    return "";
                case "set":
                    // The value is taken after the last space, so a path may contain spaces. With
                    // no space, cut is -1, Substring throws, and the catch reports it.
                    int cut = rest.LastIndexOf(' ');
                    var target = Resolve(rest.Substring(0, cut));
                    string value = rest.Substring(cut + 1);
                    // A slider is tried first. A toggle is on only for "on" or "true", and any
                    // other value turns it off.
                    if (target.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
                    else if (target.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = value == "on" || value == "true";
                    else throw new ArgumentException("no slider or toggle at " + rest);
                    return "";
                case "call": return Call(rest);
                case "mouse":
                    var xy = rest.Split(' ');
                    // Needs two invariant-culture numbers; z is always 0.
                    Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                    return "";
                case "key":
                    // Case-insensitive, so "key space" and "key Space" name the same KeyCode; an
                    // unknown name throws and is reported.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    return "";
                case "wait":
                    Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                    return "";
                case "show": return Show(rest);
                case "quit":
                    Application.Quit();
                    return "";
                default: return "error: unknown command '" + parts[0] + "'";
            }
        }
        catch (Exception e) when (!(e is OutOfMemoryException))
        {
            // Reflection wraps a handler's exception in TargetInvocationException, so the inner
            // message is printed instead.
            return "error: " + (e is TargetInvocationException t ? t.InnerException : e).Message;
        }
    }

    /// <summary>
    /// Leaves out the inactive "Prefabs" root that Scene keeps its templates under.
    /// </summary>
    private static IEnumerable<GameObject> SceneRoots() => PlayerLoop.RootGameObjects.Where(g => g.name != "Prefabs");

    /// <summary>
    /// Depth-first pre-order: each object comes before its children, and siblings stay in transform
    /// order.
    /// </summary>
    private static IEnumerable<GameObject> Walk(GameObject go)
    {
        yield return go;
        foreach (Transform child in go.transform)
            foreach (var g in Walk(child.gameObject)) yield return g;
    }

    /// <summary>An object's name; the second and later siblings that share it get "#2", "#3"...</summary>
    private static string NameOf(GameObject go)
    {
        // Roots never get a suffix.
        if (go.transform.parent == null) return go.name;
        // Counts earlier siblings with the same name. For children A, B, A, A the third child is
        // "A#2" and the fourth is "A#3".
        int n = go.transform.parent.Cast<Transform>().TakeWhile(t => t != go.transform).Count(t => t.name == go.name) + 1;
        return n > 1 ? go.name + "#" + n : go.name;
    }

    /// <summary>
    /// Root segments use the plain name, and every segment below uses NameOf, for example
    /// "Canvas_UI/Panel_UI_PC/Page_PC_Login".
    /// </summary>
    private static string PathOf(GameObject go) =>
        go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + NameOf(go);

    /// <summary>An active object by its path from a root, or by a name that only one active object has.</summary>
    private static GameObject Resolve(string path)
    {
        GameObject found;
        // A slash selects path lookup; without one the text is treated as a unique name.
        if (path.Contains('/'))
        {
            var parts = path.Split('/');
            // The first segment matches the first root with that plain name, and each later
            // segment matches a child's suffixed name; any miss turns t null and stays null.
            var t = SceneRoots().FirstOrDefault(r => r.name == parts[0])?.transform;
            foreach (var part in parts.Skip(1))
                t = t?.Cast<Transform>().FirstOrDefault(c => NameOf(c.gameObject) == part);
            found = t?.gameObject;
        }
        else
        {
            // Name lookup searches the whole scene but counts only objects active in the
            // hierarchy, so an inactive duplicate never makes a name ambiguous.
            var matches = SceneRoots().SelectMany(Walk).Where(g => NameOf(g) == path && g.activeInHierarchy).ToList();
            if (matches.Count > 1) throw new ArgumentException(path + " is ambiguous: " + string.Join(", ", matches.Select(PathOf)));
            found = matches.FirstOrDefault();
        }
        // Path lookup can reach an inactive object; this check rejects it there too.
        if (found == null || !found.activeInHierarchy) throw new ArgumentException("no active object at " + path);
        return found;
    }

    /// <summary>Runs a handler that the scene wires in the inspector (BtnEvent_*, TriggerEvent_*, EditEvent_*, On*).</summary>
    private static string Call(string rest)
    {
        // The argument is "Type.Method" optionally followed by one value. Without a dot, names[1]
        // throws and is reported as an error.
        var parts = rest.Split(' ', 2);
        var names = parts[0].Split('.');
        // Inactive objects are included, but an active component is preferred when both exist.
        var all = SceneRoots().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)).Where(c => c.GetType().Name == names[0]).ToList();
        var component = all.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? all.FirstOrDefault()
            ?? throw new ArgumentException("no component " + names[0]);
        // Only method names with these prefixes may be invoked.
        if (!Regex.IsMatch(names[1], "^(BtnEvent_|TriggerEvent_|EditEvent_|EndEditEvent_|On)"))
            throw new ArgumentException(parts[0] + " is not a handler the scene wires");
        // Picks the first public instance overload whose parameter count matches: none without a
        // value, one with it.
        var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == names[1] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0))
            ?? throw new ArgumentException("no public method " + parts[0]);
        // The text is converted to the parameter's type with invariant culture, so "0.5" becomes a
        // float regardless of the host's locale.
        var args = parts.Length > 1 ? new[] { Convert.ChangeType(parts[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
        method.Invoke(component, args);
        return "";
    }

    /// <summary>Each active object under the path that shows text, a value, a button, a sprite or plays a clip, one a line.</summary>
    private static string Show(string path)
    {
        var sb = new StringBuilder();
        // An empty path lists every root; otherwise only the subtree at the resolved object is
        // listed.
        var roots = string.IsNullOrEmpty(path) ? SceneRoots() : new[] { Resolve(path) };
        // One object may yield several lines, for example a button that also carries a Text.
        foreach (var go in roots.SelectMany(Walk).Where(g => g.activeInHierarchy))
        {
            string p = PathOf(go);
            if (go.GetComponent<Text>() is Text text && text.enabled && !string.IsNullOrEmpty(text.text))
                sb.Append(p).Append(": ").AppendLine(text.text.Replace("\n", "\\n"));
            if (go.GetComponent<InputField>() is InputField input) sb.Append(p).Append(" = \"").Append(input.text).AppendLine("\"");
            if (go.GetComponent<Slider>() is Slider slider) sb.Append(p).Append(" = ").AppendLine(slider.value.ToString(CultureInfo.InvariantCulture));
            if (go.GetComponent<Toggle>() is Toggle toggle) sb.Append(p).Append(" = ").AppendLine(toggle.isOn ? "on" : "off");
            if (go.GetComponent<Button>() is Button button) sb.Append(p).AppendLine(button.interactable ? " (button)" : " (button, not interactable)");
            if (go.GetComponent<AudioSource>() is AudioSource source && source.isPlaying)
                sb.Append(p).Append(" (playing ").Append(source.clip.name).AppendLine(source.mute ? ", muted)" : ")");
            if (go.GetComponent<Image>() is Image image && image.sprite != null)
                sb.Append(p).Append(" [").Append((image.sprite.name + " " + image.sprite.rect.width + "x" + image.sprite.rect.height).Trim()).AppendLine("]");
        }
        return sb.ToString();
    }
}
