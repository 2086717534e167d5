// The player: does the engine's run-time part for the game. It registers the scene builders, loads
// "Cover", then reads one command a line from standard input until it ends:
//   tap NAME | swipe up|down|left|right | wait SECONDS | show
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "playerprefs.txt");
        string line;
        while ((line = Console.ReadLine()) != null) {
            if (line.Trim().Length > 0) Console.Write(Execute(line));
        }
    }

    /// <summary>Opens the preferences file, registers the scenes, starts the services and loads Cover.</summary>
    public static void Start(string prefsFile)
    {
        PlayerPrefs.Open(prefsFile);
        Scenes.Register();
        new GameObject("AdServices").AddComponent<AdServices>();
        Runtime.LoadScene("Cover");
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0]) {
            case "tap":
                string result = Tap(argument);
                Runtime.Run(3f);
                return result;
            case "swipe":
                return Swipe(argument);
            case "wait":
                Runtime.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                return "";
            case "show":
                return Show();
            default:
                return "unknown command: " + line + "\n";
        }
    }

    static string Tap(string name)
    {
        var named = Runtime.Objects.Where(o => o.name == name && o.activeInHierarchy &&
            (o.GetComponent<Button>() != null || o.GetComponent<Toggle>() != null)).ToList();
        if (named.Count == 0) return "no active button or toggle named " + name + "\n";
        GameObject go = named.FirstOrDefault(Reachable);
        if (go == null) return name + " can't be reached\n";
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null) {
            toggle.isOn = true;
            return "";
        }
        Button button = go.GetComponent<Button>();
        if (!button.enabled) return name + " is disabled\n";
        button.onClick.Invoke();
        return "";
    }

    /// <summary>Seen on screen: active, its canvas enabled, and no animator from it up to its root resting in OutIdle.</summary>
    static bool Visible(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        for (Transform t = go.transform; t != null; t = t.parent) {
            Canvas canvas = t.GetComponent<Canvas>();
            Animator animator = t.GetComponent<Animator>();
            if (canvas != null && !canvas.enabled || animator != null && animator.CurrentState == "OutIdle") return false;
        }
        return true;
    }

    /// <summary>Touchable: seen, and not under its canvas's active AirWallPanel unless it sits on that panel.</summary>
    static bool Reachable(GameObject go)
    {
        if (!Visible(go)) return false;
        Transform canvas = go.transform;
        while (canvas != null && canvas.GetComponent<Canvas>() == null) canvas = canvas.parent;
        Transform wall = canvas?.Find("AirWallPanel");
        if (wall == null || !wall.gameObject.activeSelf) return true;
        for (Transform t = go.transform; t != null; t = t.parent)
            if (t == wall) return true;
        return false;
    }

    static readonly Dictionary<string, Vector2> directions = new Dictionary<string, Vector2> {
        { "up", new Vector2(0, 200) }, { "down", new Vector2(0, -200) }, { "left", new Vector2(-200, 0) }, { "right", new Vector2(200, 0) },
    };

    /// <summary>A mouse drag from the middle of the board's touch area.</summary>
    static string Swipe(string direction)
    {
        if (!directions.TryGetValue(direction, out Vector2 delta)) return "swipe up, down, left or right\n";
        Drag(Scenes.SwipeStart, delta);
        return "";
    }

    /// <summary>A mouse drag from this point by this much, over three frames; then the game runs 3 s.</summary>
    public static void Drag(Vector2 start, Vector2 delta)
    {
        Input.SetMouse(start, true);
        Runtime.Frame();
        Input.SetMouse(start + delta, true);
        Runtime.Frame();
        Input.SetMouse(start + delta, false);
        Runtime.Frame();
        Runtime.Run(3f);
    }

    /// <summary>
    /// The scene's name, the board, the level buttons of a list on one line, every other Text that is
    /// seen and not empty, the labels drawn in the last frame and every active Animator.
    /// </summary>
    public static string Show()
    {
        var s = new StringBuilder();
        s.AppendLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Tile[] tiles = UnityEngine.Object.FindObjectsOfType<Tile>();
        foreach (var row in tiles.GroupBy(t => t.indRow).OrderBy(g => g.Key))
            s.AppendLine("board: " + string.Join(" ", row.OrderBy(t => t.indCol).Select(t => t.Number.ToString().PadLeft(3))));
        LevelButton[] levels = UnityEngine.Object.FindObjectsOfType<LevelButton>().Where(b => Visible(b.gameObject)).ToArray();
        if (levels.Length > 0)
            s.AppendLine("levels: " + string.Join(", ", levels.Select(b => b.Text.text + (b.Button.enabled ? "" : " locked") +
                (b.ClearMark.enabled ? " clear" : "") + (b.GoalMark.enabled ? " goal" : ""))));
        foreach (GameObject go in Runtime.Objects.Where(o => Visible(o) && o.transform.parent?.GetComponent<LevelButton>() == null)) {
            Text text = go.GetComponent<Text>();
            if (text != null && text.text.Length > 0) s.AppendLine(go.name + ": " + text.text.Replace("\n", " / "));
        }
        foreach (string label in Runtime.Labels) s.AppendLine("label: " + label);
        var animators = Runtime.Objects.Where(o => o.activeInHierarchy && o.GetComponent<Animator>() != null)
            .Select(o => o.name + ": " + o.GetComponent<Animator>().CurrentState);
        foreach (var same in animators.GroupBy(a => a))
            s.AppendLine(same.Count() > 1 ? same.Key + " (x" + same.Count() + ")" : same.Key);
        return s.ToString();
    }
}
