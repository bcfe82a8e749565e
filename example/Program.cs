/*
 * Drives the game from the console. Main sets the data and save folders on EngineHost, builds the
 * root objects and runs one frame. It then feeds each whitespace-separated input line to Run,
 * which makes one EngineHost call and advances one frame. Parse failures and missing arguments are
 * caught in Main and reported as a bad command.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Starts the game on the engine stand-in: builds the scene that Unity would load, runs frames and
/// takes typed commands. Arguments: the data folder (default Assets) and the save folder.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // A missing first argument gives "Assets" and a missing second gives "save"; any further
        // arguments are ignored.
        EngineHost.Configure(args.Length > 0 ? args[0] : "Assets", args.Length > 1 ? args[1] : "save");
        BuildScene();
        EngineHost.Frame();
        string line;
        // The quit request is checked before each read, so the loop also ends when input runs out
        // and ReadLine returns null.
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // A null separator splits on any whitespace, and RemoveEmptyEntries turns a blank line
            // into zero tokens, which the next line skips.
            string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) continue;
            if (a[0] == "quit") break;
            try
            {
                Console.Write(Run(a));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line);
            }
        }
    }

    /// <summary>The scene's root objects, in the order Unity's scene holds them.</summary>
    public static void BuildScene()
    {
        new GameObject("MainUI");
        GameObject modelUI = new GameObject("ModelUI");
        GameObject back = new GameObject("Button");
        back.transform.SetParent(modelUI.transform, false);
        // UIManager is looked up when the button is clicked, not when the scene is built.
        back.AddComponent<Button>().onClick.AddListener(() => UnitySingleton<UIManager>.Instance.ReturnLastUI());
        // Deactivated only after the Button is added, so AddComponent still sees an active, live
        // object.
        back.SetActive(false);
        GameObject logo = new GameObject("logoaAni");
        logo.transform.SetParent(modelUI.transform, false);
        logo.AddComponent<Animator>();
        logo.SetActive(false);
        new GameObject("Audio_BK").AddComponent<AudioSource>();
        new GameObject("Audio_Global").AddComponent<AudioSource>();
        new GameObject("Main Camera").AddComponent<Camera>();
        GameObject managers = new GameObject("GameManager");
        // With all managers on one active object, UnitySingleton's FindObjectOfType finds these
        // components instead of creating new objects.
        managers.AddComponent<TaskManager>();
        managers.AddComponent<ResManager>();
        managers.AddComponent<UIManager>();
        managers.AddComponent<DataPool>();
        managers.AddComponent<AudioManager>();
        new GameObject("GameStart").AddComponent<GaneStart>();
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Both coordinates must be present. "click A 10 20" gives Length 4 &gt; 3, so the result is
    /// (10, 20); "click A 10" gives 3 &gt; 3, which is false, so the lone number is ignored and the
    /// result is null.
    /// </summary>
    static Vector2? Point(string[] a, int at) { return a.Length > at + 1 ? new Vector2(F(a[at]), F(a[at + 1])) : (Vector2?)null; }

    /// <summary>Runs one command, then one frame; returns what it prints.</summary>
    public static string Run(string[] a)
    {
        string said = string.Empty;
        // Starts true, so commands that take no path never print "not found".
        bool found = true;
        switch (a[0])
        {
            case "look":
                said = EngineHost.Describe();
                break;
            case "click":
                found = EngineHost.Find(a[1]) != null;
                // Find is checked first so a missing path reports "not found". A false Click
                // therefore means the object exists but the click did not land on it.
                if (found && !EngineHost.Click(a[1], Point(a, 2))) said = "the click passed through " + a[1] + "\n";
                break;
            case "press":
                found = EngineHost.Press(a[1], F(a[2]));
                break;
            case "drag":
                found = EngineHost.Drag(a[1], F(a[2]), F(a[3]), Point(a, 4));
                break;
            case "set":
                found = EngineHost.Set(a[1], a[2]);
                break;
            case "key":
                EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                break;
            case "wait":
                EngineHost.Run(F(a[1]));
                break;
            case "platform":
                EngineHost.SetPlatform((RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), a[1]));
                break;
            default:
                // Unknown commands return the help text without running a frame.
                return "commands: look, click PATH [X Y], press PATH SECONDS, drag PATH DX DY [X Y], set PATH VALUE, key NAME, wait SECONDS, platform NAME, quit\n";
        }
        // Only the click, press, drag and set branches can clear found, and each of them has
        // already read a[1].
        if (!found) said = "not found: " + a[1] + "\n";
        EngineHost.Frame();
        return said;
    }
}
