// The start: builds the scene (Scene.cs), loads it, then runs the game on commands typed on standard
// input, one a line. Time moves only with commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Every command is handled by Run on the one thread that reads standard input, and the engine
/// advances only through the Engine.Step or Engine.Run calls inside those commands.
/// </summary>
static class Program
{
    /// <summary>
    /// Options are read in pairs before any scene object exists. An unknown option, or --data or
    /// --seed given as the last argument with no value after it, prints the usage and returns 2.
    /// End of input or "quit" returns 0.
    /// </summary>
    static int Main(string[] args)
    {
        // With the invariant culture, numbers print the same way on every machine, and parses
        // without an explicit culture read "0.5" with a dot.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        string data = "./savedata";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--seed" && i + 1 < args.Length) UnityEngine.Random.InitState(int.Parse(args[++i]));
            else { Console.WriteLine($"unknown option {args[i]} (options: --data DIR, --seed N)"); return 2; }
        }
        // The folder is created first, then its full path (a relative --data is resolved against
        // the working directory) becomes persistentDataPath, so save code that writes there finds
        // an existing directory.
        System.IO.Directory.CreateDirectory(data);
        Application.persistentDataPath = System.IO.Path.GetFullPath(data);

        // Every state change is printed, before the game's own handlers run.
        foreach (var f in typeof(StateManager).GetFields(BindingFlags.Public | BindingFlags.Static)
                     .Where(f => f.FieldType == typeof(StateManager.State)))
        {
            // Only public static fields typed StateManager.State are picked up. Each loop pass has
            // its own s, so each subscription prints the name of its own state.
            var s = (StateManager.State)f.GetValue(null);
            UniRx.ObservableExtensions.Subscribe(s.OnStart, _ => Console.WriteLine("state: " + s.Name));
        }

        // Build creates and wires every object before LoadScene is handed the game's assembly.
        Scene.Build();
        Engine.LoadScene(typeof(StateManager).Assembly);
        // GameRuleController shuffles the spawn points by fresh Guids, which no seed repeats. Once
        // the scripts have started, each Matching start (after the game's own handler) shuffles them
        // again from the seeded Random, so a run repeats.
        UniRx.ObservableExtensions.Subscribe(StateManager.Init.OnEnd, _ =>
            UniRx.ObservableExtensions.Subscribe(StateManager.Matching.OnStart, __ => ReshuffleSpawnPoints()));

        string line;
        // Commands come one per line until end of input. Blank lines and lines starting with '#'
        // are skipped, so a command file can carry comments.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // At most three parts are kept, so the third keeps its spaces. For example, "type
            // PlayerNameField snow ball" gives the parts "type", "PlayerNameField" and "snow
            // ball".
            var parts = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (!Run(parts)) break;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                // Only these three exception kinds are reported and skipped. "wait" with no number
                // fails on p[1] with IndexOutOfRangeException, and "key Foo" fails in Enum.Parse
                // with ArgumentException. Any other exception leaves Main.
                Console.WriteLine($"bad command '{line}': {e.Message}");
            }
        }
        return 0;
    }

    /// <summary>
    /// Computed once from Screen.width and Screen.height, the screen centre is where every
    /// simulated press, drag and swipe starts.
    /// </summary>
    static readonly Vector3 Centre = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

    // Returns false on quit.
    static bool Run(string[] p)
    {
        switch (p[0])
        {
            case "click":
            {
                // The optional third part picks the N-th active Selectable with that name,
                // counting from 1. When FindActive returns null, no event is sent and no frame
                // passes.
                var go = FindActive<Selectable>(p[1], p.Length > 2 ? int.Parse(p[2]) : 1);
                if (go == null) break;
                // Down, up, then click handlers are called in that order at the centre, as a real
                // tap would, and then one frame passes.
                var ev = new PointerEventData() { position = Centre };
                foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(ev);
                foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(ev);
                foreach (var h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(ev);
                Engine.Step();
                break;
            }
            case "type":
            {
                // Setting text does not raise onEndEdit, so it is invoked by hand. Listeners such
                // as the title's name field handler then see the edit. With no text given, the
                // field is cleared.
                var go = FindActive<InputField>(p[1], 1);
                if (go == null) break;
                var field = go.GetComponent<InputField>();
                var text = p.Length > 2 ? p[2] : "";
                field.text = text;
                field.onEndEdit.Invoke(text);
                Engine.Step();
                break;
            }
            case "drag":
            {
                // DX DY SECONDS, then optionally further points (each from the centre) that the
                // mouse goes on to before the release.
                var a = p.Length > 2 ? (p[1] + " " + p[2]).Split(' ', StringSplitOptions.RemoveEmptyEntries) : new[] { p[1] };
                // The 3-way split leaves everything after the first number in p[2], so p[1] and
                // p[2] are joined and split again. "drag 10 0 0.5 20 0 0.5" becomes six numbers,
                // which is two legs. A count that is not a multiple of three is rejected.
                if (a.Length % 3 != 0) throw new FormatException("drag takes DX DY SECONDS, then more DX DY SECONDS");
                var at = Centre;
                // The button goes down at the centre and is held for one frame before any
                // movement.
                Input.SetMouse(true, at);
                Engine.Step();
                for (int k = 0; k < a.Length; k += 3)
                {
                    var from = at;
                    // Each leg's target is an offset from the centre, not from the previous point.
                    at = Centre + new Vector3(F(a[k]), F(a[k + 1]), 0f);
                    // The frame count rounds up and is at least 1. The 1e-4 stops float error from
                    // adding a frame: if FrameStep were 0.1, 0.5 / 0.1 could give 5.0000001, which
                    // would otherwise round up to 6.
                    int frames = Math.Max(1, (int)Math.Ceiling(F(a[k + 2]) / Engine.FrameStep - 1e-4));
                    for (int i = 1; i <= frames; i++)
                    {
                        // The mouse moves in equal steps, and the last step, i == frames, lands
                        // exactly on the target.
                        Input.SetMouse(true, from + (at - from) * i / frames);
                        Engine.Step();
                    }
                }
                // The release happens where the last leg ended, followed by one more frame.
                Input.SetMouse(false, at);
                Engine.Step();
                break;
            }
            case "swipe":
            {
                // dx is parsed before the lookup, so a bad number is reported even when no target
                // exists.
                float dx = F(p[2]);
                var go = FindActive<IDragHandler>(p[1], 1);
                if (go == null) break;
                var ev = new PointerEventData() { position = Centre, pressPosition = Centre };
                foreach (var h in go.GetComponents<IBeginDragHandler>()) h.OnBeginDrag(ev);
                Engine.Step();
                // The drag is sent as five equal moves. For dx 100, each delta is 20 and the
                // position goes from centre+20 to centre+100. End-drag then gets the final
                // position.
                const int steps = 5;
                for (int i = 1; i <= steps; i++)
                {
                    ev.delta = new Vector2(dx / steps, 0f);
                    ev.position = Centre + new Vector3(dx * i / steps, 0f, 0f);
                    foreach (var h in go.GetComponents<IDragHandler>()) h.OnDrag(ev);
                    Engine.Step();
                }
                foreach (var h in go.GetComponents<IEndDragHandler>()) h.OnEndDrag(ev);
                Engine.Step();
                break;
            }
            case "key":
                // Key names are matched without regard to case, so "space" and "Space" both work.
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                Engine.Step();
                break;
            case "wait":
                Engine.Run(F(p[1]));
                break;
            case "state":
            {
                // The private static field "current" is read by reflection. When no state is set,
                // the line printed is empty.
                var cur = (StateManager.State)typeof(StateManager)
                    .GetField("current", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Console.WriteLine(cur?.Name);
                break;
            }
            case "screen":
                // Active Text, InputField and Button components are listed in the order
                // FindObjectsOfType returns them, and newlines in a label become spaces so each
                // entry stays on one line.
                foreach (var c in UnityEngine.Object.FindObjectsOfType<Component>())
                {
                    if (!c.gameObject.activeInHierarchy) continue;
                    if (c is Text t) Console.WriteLine($"{t.name}: {t.text.Replace("\n", " ")}");
                    else if (c is InputField f) Console.WriteLine($"{f.name}: \"{f.text}\"");
                    else if (c is Button b) Console.WriteLine($"[{b.name}]");
                }
                break;
            case "quit":
                return false;
            default:
                // An unknown command prints the list of commands and the loop goes on.
                Console.WriteLine($"unknown command '{p[0]}' (click NAME [N], type NAME TEXT, drag DX DY SECONDS [DX DY SECONDS ...], swipe NAME DX, key KEY, wait SECONDS, state, screen, quit)");
                break;
        }
        return true;
    }

    /// <summary>
    /// The points are first put in sibling order, which undoes the Guid-based order. A Fisher–Yates
    /// pass with the seeded Random then gives the same order for the same seed. Range(0, i + 1) is
    /// exclusive at the top, so j runs from 0 to i.
    /// </summary>
    static void ReshuffleSpawnPoints()
    {
        var f = typeof(GameRuleController).GetField("shuffledSpawnPoints", BindingFlags.NonPublic | BindingFlags.Instance);
        var points = ((Transform[])f.GetValue(GameRuleController.Instance)).OrderBy(t => t.GetSiblingIndex()).ToArray();
        for (int i = points.Length - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            (points[i], points[j]) = (points[j], points[i]);
        }
        f.SetValue(GameRuleController.Instance, points);
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // The n-th (1-based) active GameObject of that name that has a T.
    static GameObject FindActive<T>(string name, int n) where T : class
    {
        // Any component implementing T matches, so interfaces such as IDragHandler work. Distinct
        // counts a GameObject once even if it has several matching components. An n below 1, or
        // too few matches, prints a message and returns null.
        var found = UnityEngine.Object.FindObjectsOfType<Component>().OfType<T>().Cast<Component>()
            .Select(c => c.gameObject).Distinct()
            .Where(g => g.name == name && g.activeInHierarchy).ToList();
        if (found.Count >= n && n >= 1) return found[n - 1];
        Console.WriteLine(found.Count == 0 ? $"no active '{name}' here" : $"only {found.Count} active '{name}' here");
        return null;
    }
}
