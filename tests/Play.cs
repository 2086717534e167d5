using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is global, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the player does, in a fresh state (new preferences file, the game's statics as
/// at process start), and runs the player's commands.
/// </summary>
public sealed class Play : IDisposable
{
    /// <summary>The game's static fields as at process start; an object among them starts out as a new one.</summary>
    static readonly List<(FieldInfo, object)> statics = typeof(GameManager).Assembly.GetTypes()
        .Where(t => !t.IsDefined(typeof(CompilerGeneratedAttribute)))
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Where(f => !f.IsInitOnly && !f.IsLiteral)
        .Select(f => (f, f.GetValue(null))).ToList();

    public readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
    public readonly StringWriter Output = new StringWriter();

    /// <summary>Starts with these preferences already saved, and runs the Cover's intro to the menu.</summary>
    public Play(params string[] savedPrefs)
    {
        File.WriteAllLines(PrefsFile, savedPrefs);
        Console.SetOut(Output);
        Restart();
    }

    /// <summary>Starts the game again on the same preferences file, as a new run of the player.</summary>
    public void Restart()
    {
        Runtime.Reset();
        foreach ((FieldInfo field, object initial) in statics)
            field.SetValue(null, initial is Array array ? array.Clone()
                : initial == null || initial is string || initial.GetType().IsValueType ? initial
                : Activator.CreateInstance(initial.GetType(), true));
        Program.Start(PrefsFile);
        Runtime.Run(10f);
    }

    /// <summary>Runs the commands; returns what the last one printed.</summary>
    public string Do(params string[] commands)
    {
        string output = null;
        foreach (string command in commands) {
            output = Program.Execute(command);
            Assert.Empty(Runtime.Errors);
        }
        return output;
    }

    public string Show() { return Program.Execute("show"); }

    /// <summary>The first line of show: "scene: NAME".</summary>
    public string Scene() { return Show().Split('\n')[0]; }

    /// <summary>The swipe commands of a stored path of letters U, D, L, R.</summary>
    public static string[] Swipes(string path)
    {
        return path.Select(move => "swipe " + new[] { "up", "down", "left", "right" }["UDLR".IndexOf(move)]).ToArray();
    }

    /// <summary>
    /// Taps this button and, once its scene is loaded and before it starts, gives its canvas this
    /// reference resolution, as on a screen of another shape; then the game runs 3 s.
    /// </summary>
    public void TapWithReference(string button, Vector2 referenceResolution)
    {
        string scene = SceneManager.GetActiveScene().name;
        Find<Button>(button).onClick.Invoke();
        while (SceneManager.GetActiveScene().name == scene) Runtime.Frame();
        Find<CanvasScaler>("Canvas").referenceResolution = referenceResolution;
        Runtime.Run(3f);
    }

    int[,] levelOneBoard;

    /// <summary>Opens level 1 from the level list with this board as its blueprint (the data is restored at the end).</summary>
    public void PlayBoard(int[,] board)
    {
        int[,] blueprint = new Level { Id = 1 }.BluePrint;
        levelOneBoard = (int[,])blueprint.Clone();
        Array.Copy(board, blueprint, board.Length);
        Do("tap LevelListButton", "tap Level1");
    }

    /// <summary>The "Name: value" line of show for this object, or null.</summary>
    public string Line(string name)
    {
        return Show().Split('\n').FirstOrDefault(l => l.StartsWith(name + ": "));
    }

    /// <summary>The state of the animator on the active object of this name.</summary>
    public static string State(string name) { return Find<Animator>(name).CurrentState; }

    public int[,] Board()
    {
        var board = new int[6, 6];
        foreach (Tile tile in UnityEngine.Object.FindObjectsOfType<Tile>()) board[tile.indRow, tile.indCol] = tile.Number;
        return board;
    }

    public int Pref(string key) { return PlayerPrefs.GetInt(key, -1); }

    public static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    public void Dispose()
    {
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        File.Delete(PrefsFile);
        if (levelOneBoard != null) Array.Copy(levelOneBoard, new Level { Id = 1 }.BluePrint, levelOneBoard.Length);
    }
}
