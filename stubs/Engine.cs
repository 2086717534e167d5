// Engine stand-in: time, input, screen, preferences, audio, animators, scenes, GUI and logging.
// Only the members that the game and the player call; nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Always 1/60 s in this stub, unlike Unity, where it is the measured length of the last
        /// frame.
        /// </summary>
        public static float deltaTime { get { return Runtime.FrameTime; } }
        public static float time { get { return Runtime.frameCount * Runtime.FrameTime; } }
        public static float timeSinceLevelLoad { get { return time - Runtime.levelLoadTime; } }
        /// <summary>
        /// This stub gives simulated time, the same as time, unlike Unity, where it is real elapsed
        /// time.
        /// </summary>
        public static float realtimeSinceStartup { get { return time; } }
    }

    public static class Application
    {
        public static int targetFrameRate;

        /// <summary>
        /// This stub only prints the URL, while Unity opens it in the platform's browser or
        /// handler.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("open URL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 in this stub, unlike Unity, which reports the actual
        /// screen or window size.
        /// </summary>
        public static int width { get { return 1080; } }
        public static int height { get { return 1920; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public TouchPhase phase;
        public Vector2 position;
    }

    /// <summary>The mouse as the player sets it before each frame; no touches.</summary>
    public static class Input
    {
        static bool held, wasHeld, next;
        static Vector3 nextPosition;

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Always empty here, so touch input never occurs; Unity lists the current touches on touch
        /// devices.
        /// </summary>
        public static Touch[] touches { get { return new Touch[0]; } }

        /// <summary>
        /// Only button 0 can ever be held in this stub; Unity also reports the right and middle
        /// buttons (1 and 2).
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }

        /// <summary>The mouse for the next frame: where it is and whether button 0 is held.</summary>
        public static void SetMouse(Vector3 position, bool buttonHeld)
        {
            nextPosition = position;
            next = buttonHeld;
        }

        internal static void NextFrame()
        {
            wasHeld = held;
            held = next;
            mousePosition = nextPosition;
        }
    }

    /// <summary>Preferences kept in a plain text file, one key=value a line, written on every change.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        /// <summary>Reads the preferences from this file and keeps them there from now on.</summary>
        public static void Open(string file)
        {
            path = file;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path)) {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static string GetString(string key, string defaultValue = "")
        {
            return values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            if (path != null) File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f, volume = 1f;
        public bool loop;

        public void Play() { }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state) { this.state = state; }

        public bool IsName(string name) { return state == name; }
    }

    /// <summary>
    /// Stands in for the animation assets: a played state that is not a resting state lasts
    /// StateSeconds and then ends in its resting state.
    /// </summary>
    public class Animator : Behaviour
    {
        public const float StateSeconds = 0.25f;
        static readonly string[] restingStates = { "Idle", "OutIdle", "ImageIdle", "Empty", "Center", "Disappeared" };

        string state = "Idle";
        float playedAt;

        public string CurrentState {
            get {
                if (!restingStates.Contains(state) && Time.time - playedAt >= StateSeconds) state = RestingStateAfter(state);
                return state;
            }
        }

        public void Play(string stateName)
        {
            state = stateName;
            playedAt = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(CurrentState); }

        static string RestingStateAfter(string s)
        {
            if (s.Contains("Out") || s.Contains("Disappear") || s.Contains("Hide")) return "OutIdle";
            if (s.Contains("Eliminate")) return "Empty";
            if (s == "CenterFadeIn") return "Center";
            return "Idle";
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>
        /// Position and style are ignored, and the text is only added to Runtime.Labels, where
        /// Unity draws it on screen.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) { Runtime.Labels.Add(text); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public sealed class AsyncOperation
    {
        internal string sceneName;

        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the first frame in which activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { sceneName = sceneName };
            Runtime.pendingLoad = op;
            return op;
        }

        public static Scene GetActiveScene() { return new Scene { name = Runtime.activeScene }; }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners are called in the order added; one whose target is a destroyed object is skipped,
    /// as in the engine.
    /// </summary>
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList())
                if (!(call.Target is Object o) || o != null) call();
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToList())
                if (!(call.Target is Object o) || o != null) call(arg0);
        }
    }
}
