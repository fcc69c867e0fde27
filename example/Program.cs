// The example host: plays the Unity engine's part (scenes, prefabs, data, frames, the player's input).
using System;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example;

public static class Program
{
    /// <summary>
    /// Any argument other than "--save DIR" prints usage and exits with code 2, including "--save"
    /// given as the last argument.
    /// </summary>
    public static int Main(string[] args)
    {
        string save = null;
        for (int i = 0; i < args.Length; i++)
            if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
            else { Console.Error.WriteLine("usage: Example [--save DIR] < commands"); return 2; }
        // With no --save, a fresh temporary directory named with a GUID is used and deleted in the
        // finally block. A directory given by the user is never deleted.
        bool temp = save == null;
        save ??= Path.Combine(Path.GetTempPath(), "lane-battler-" + Guid.NewGuid().ToString("N"));
        try
        {
            Console.Write(Host.Start(save));
            string line;
            // Reads one command per line until standard input ends or the game asks to quit,
            // printing what each command wrote.
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
                Console.Write(Host.Command(line));
        }
        finally { if (temp && Directory.Exists(save)) Directory.Delete(save, true); }
        return 0;
    }
}

/// <summary>The host as tests drive it: Start once per run, then typed commands; each returns what was written.</summary>
public static class Host
{
    /// <summary>Frames run after each command (other than wait and show).</summary>
    public const int FramesPerCommand = 3;

    /// <summary>
    /// The default seed of 1 makes UnityEngine.Random repeat across runs. Prefabs.BuildAll runs
    /// before GameScene.BuildPrefabs, and GameData.Load before the scenes are registered; only the
    /// Start scene is loaded here.
    /// </summary>
    public static string Start(string saveDir, int seed = 1)
    {
        return Capture(() =>
        {
            EngineHost.Reset();
            Directory.CreateDirectory(saveDir);
            EngineHost.PersistentDataPath = saveDir;
            EngineHost.SetScreen(1920, 1080);
            UnityEngine.Random.InitState(seed);
            Prefabs.BuildAll();
            GameScene.BuildPrefabs();
            GameData.Load();
            EngineHost.RegisterScene("Start", StartScene.Build);
            EngineHost.RegisterScene("Game", GameScene.Build);
            EngineHost.LoadScene("Start");
            Frames(FramesPerCommand);
        });
    }

    /// <summary>
    /// Each command runs inside Capture, so its output is returned instead of printed.
    /// </summary>
    public static string Command(string line) => Capture(() => Run(line));

    /// <summary>
    /// Swaps Console.Out for a StringWriter while the action runs. An exception is written into
    /// that output instead of propagating, and the old writer is always restored.
    /// </summary>
    static string Capture(Action a)
    {
        var old = Console.Out;
        var sw = new StringWriter();
        Console.SetOut(sw);
        try { a(); }
        catch (Exception e) { sw.WriteLine("Exception: " + e); }
        finally { Console.SetOut(old); }
        return sw.ToString();
    }

    static void Frames(int n)
    {
        // Stops early once a quit is requested, so no frame runs after quitting.
        for (int i = 0; i < n && !EngineHost.QuitRequested; i++) EngineHost.Step();
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse the same under every system locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static void Run(string line)
    {
        // The split keeps at most three parts, so rest keeps its inner spaces. For example, "type
        // A/Field hello world" gives arg "A/Field" and rest "hello world".
        var p = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # do nothing and run no frames.
        if (p.Length == 0 || p[0].StartsWith("#")) return;
        string cmd = p[0], arg = p.Length > 1 ? p[1] : null, rest = p.Length > 2 ? p[2] : "";
        GameObject Target()
        {
            var go = arg == null ? null : Find(arg);
            if (go == null) Console.WriteLine("not found: " + arg);
            return go;
        }
        GameObject t;
        switch (cmd)
        {
            case "tap": if ((t = Target()) != null) EngineHost.Tap(t); break;
            case "down": if ((t = Target()) != null) EngineHost.PointerDown(t); break;
            case "up": if ((t = Target()) != null) EngineHost.PointerUp(t); break;
            case "enter": if ((t = Target()) != null) EngineHost.PointerEnter(t); break;
            case "exit": if ((t = Target()) != null) EngineHost.PointerExit(t); break;
            case "point": EngineHost.SetPointerWorld(new Vector2(F(arg), F(rest))); break;
            case "release": EngineHost.ReleaseMouse(); break;
            case "type":
                if ((t = Target()) != null) EngineHost.EnterText(t, rest);
                break;
            case "slide": if ((t = Target()) != null) t.GetComponent<Slider>().value = F(rest); break;
            case "key":
                if (arg == "escape") EngineHost.PressKey(KeyCode.Escape);
                else Console.WriteLine("unknown key: " + arg);
                break;
            // wait, show and unknown commands return before the frames below, so only input
            // commands advance three frames.
            case "wait": EngineHost.Run(F(arg)); return;
            case "show": Console.Write(Show()); return;
            default: Console.WriteLine("unknown command: " + line); return;
        }
        Frames(FramesPerCommand);
    }

    /// <summary>An active GameObject by path from its root ("A/B/C"); "Name[k]" is the k-th (from 0) active one of that
    /// name among its siblings (as `show` prints when names repeat).</summary>
    public static GameObject Find(string path)
    {
        Transform cur = null;
        foreach (var seg in path.Split('/'))
        {
            string name = seg; int k = 0, b = seg.LastIndexOf('[');
            // "Slot[1]" becomes name Slot with k = 1. If the bracket holds no integer, TryParse
            // sets k to 0 and the whole segment stays the name; b > 0 keeps names like "[1]"
            // whole.
            if (b > 0 && seg.EndsWith("]") && int.TryParse(seg.Substring(b + 1, seg.Length - b - 2), out k)) name = seg.Substring(0, b);
            // ElementAtOrDefault returns null when fewer than k + 1 matches exist, which ends the
            // search.
            cur = Siblings(cur).Where(t => t.gameObject.name == name).ElementAtOrDefault(k);
            if (cur == null) return null;
        }
        return cur.gameObject;
    }

    /// <summary>
    /// A null parent means the scene roots. Children are filtered to those active in the hierarchy,
    /// the same set that Find and PathOf count indices over.
    /// </summary>
    static IEnumerable<Transform> Siblings(Transform parent)
    {
        if (parent == null)
            return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Where(t => t.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Walks from t up to its root, prepending each segment. A segment gets "[index]" only when a
    /// sibling shares its name, so the result can be passed back to Find.
    /// </summary>
    public static string PathOf(Transform t)
    {
        string s = null;
        for (; t != null; t = t.parent)
        {
            var same = Siblings(t.parent).Where(x => x.gameObject.name == t.gameObject.name).ToList();
            var seg = same.Count > 1 ? t.gameObject.name + "[" + same.IndexOf(t) + "]" : t.gameObject.name;
            s = s == null ? seg : seg + "/" + s;
        }
        return s;
    }

    /// <summary>Every active text (path = text), input field, toggle, slider and button (interactable or not).</summary>
    public static string Show()
    {
        // Lists enabled texts, then input fields, toggles, sliders, then enabled buttons. Each
        // line starts with a path that Find accepts.
        var sb = new StringBuilder();
        foreach (var x in UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>())
            if (x.enabled) sb.Append(PathOf(x.transform)).Append(" = ").AppendLine(x.text);
        foreach (var x in UnityEngine.Object.FindObjectsOfType<TMP_InputField>())
            sb.Append(PathOf(x.transform)).Append(" [input] ").AppendLine(x.text);
        foreach (var x in UnityEngine.Object.FindObjectsOfType<Toggle>())
            sb.Append(PathOf(x.transform)).Append(x.isOn ? " [toggle on]" : " [toggle off]").AppendLine();
        foreach (var x in UnityEngine.Object.FindObjectsOfType<Slider>())
            sb.Append(PathOf(x.transform)).Append(" [slider] ").AppendLine(x.value.ToString(CultureInfo.InvariantCulture));
        foreach (var x in UnityEngine.Object.FindObjectsOfType<Button>())
            if (x.enabled) sb.Append(PathOf(x.transform)).AppendLine(x.interactable ? " [button]" : " [button, not interactable]");
        return sb.ToString();
    }
}
