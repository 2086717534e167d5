// Engine stand-in: the run-time part, driven by the player. It keeps the scene's objects, calls the
// behaviours' messages (Awake, OnEnable, Start, Update, OnGUI, OnDisable), runs coroutines, keeps
// simulated time (1/60 s a frame) and loads scenes through the builders the player registers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        public const float FrameTime = 1f / 60f;

        // Destroyed objects leave this list at once, so it holds only live ones.
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static AsyncOperation pendingLoad;
        static bool building;

        public static int frameCount { get; private set; }
        internal static float levelLoadTime;
        internal static string activeScene = "";

        /// <summary>Exceptions thrown by game code; each is also printed, as the engine's console would.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>The texts that GUI.Label drew in the last frame.</summary>
        public static readonly List<string> Labels = new List<string>();

        /// <summary>The live objects of the loaded scenes, in creation order.</summary>
        public static IEnumerable<GameObject> Objects { get { return objects; } }

        public static void RegisterScene(string name, Action builder) { builders[name] = builder; }

        /// <summary>Takes an object tree out of the scene: an asset such as a prefab, for Instantiate.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            foreach (GameObject d in go.Descendants()) {
                d.asset = true;
                objects.Remove(d);
            }
            return go;
        }

        /// <summary>Loads a scene at once: the old scene's objects go, the builder makes the new ones.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.Where(go => go.transform.parent is null && !go.persistent).ToList())
                Object.Destroy(go);
            DestroyQueued();
            activeScene = name;
            levelLoadTime = Time.time;
            building = true;
            try {
                builders[name]();
            } finally {
                building = false;
            }
            foreach (GameObject go in objects.Where(go => go.transform.parent is null).ToList())
                Activate(go);
            // What Awake destroyed goes before any Start, as in the engine.
            DestroyQueued();
        }

        /// <summary>Destroys every object, the kept ones too, stops every coroutine and sets the clock back to 0.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) go.persistent = false;
            foreach (GameObject go in objects.Where(go => go.transform.parent is null).ToList())
                Object.Destroy(go);
            DestroyQueued();
            coroutines.Clear();
            pendingLoad = null;
            activeScene = "";
            frameCount = 0;
            Errors.Clear();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames; i++) Frame();
        }

        /// <summary>One frame: Start where due, Update, coroutines, OnGUI, then destruction and scene loads.</summary>
        public static void Frame()
        {
            frameCount++;
            Input.NextFrame();
            foreach (MonoBehaviour mb in Behaviours().Where(mb => mb.live && !mb.started).ToList()) {
                mb.started = true;
                if (mb.live) {
                    object result = Call(mb, "Start");
                    if (result is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
            foreach (MonoBehaviour mb in Behaviours().Where(mb => mb.started).ToList())
                if (mb.live) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToList()) {
                if (c.done || c.yieldedFrame >= frameCount || Time.time < c.resumeAt) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            Labels.Clear();
            foreach (MonoBehaviour mb in Behaviours().Where(mb => mb.started).ToList())
                if (mb.live) Call(mb, "OnGUI");
            DestroyQueued();
            if (pendingLoad != null && pendingLoad.allowSceneActivation) {
                AsyncOperation op = pendingLoad;
                pendingLoad = null;
                LoadScene(op.sceneName);
                op.isDone = true;
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(go => go.components.OfType<MonoBehaviour>());
        }

        /// <summary>Awake and OnEnable for the behaviours of this tree that are now active.</summary>
        internal static void Activate(GameObject root)
        {
            if (building || root.asset) return;
            foreach (GameObject go in root.Descendants().Where(go => go.activeInHierarchy).ToList()) {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) {
                    if (!mb.awoken) {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
                    if (!mb.live && mb.enabled && go.activeInHierarchy) {
                        mb.live = true;
                        Call(mb, "OnEnable");
                    }
                }
            }
        }

        internal static void Disable(IEnumerable<GameObject> gameObjects)
        {
            foreach (GameObject go in gameObjects) {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) {
                    if (mb.live) {
                        mb.live = false;
                        Call(mb, "OnDisable");
                    }
                }
                coroutines.ForEach(c => { if (c.owner.gameObject == go) c.done = true; });
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled && !mb.live) {
                mb.live = true;
                Call(mb, "OnEnable");
            } else if (!mb.enabled && mb.live) {
                mb.live = false;
                Call(mb, "OnDisable");
            }
        }

        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0) {
                GameObject root = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (root.destroyed) continue;
                List<GameObject> tree = root.Descendants().ToList();
                Disable(tree.Where(go => go.activeInHierarchy));
                root.transform.SetParent(null);
                foreach (GameObject go in tree) {
                    go.destroyed = true;
                    objects.Remove(go);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            coroutines.ForEach(c => { if (c.owner == (object)owner) c.done = true; });
        }

        // Runs the body up to its next yield.
        static void Step(Coroutine c)
        {
            if (c.owner.gameObject.destroyed || !c.owner.gameObject.activeInHierarchy) {
                c.done = true;
                return;
            }
            bool more;
            try {
                more = c.routine.MoveNext();
            } catch (Exception e) {
                Report(e);
                more = false;
            }
            if (!more) {
                c.done = true;
                return;
            }
            c.yieldedFrame = frameCount;
            c.resumeAt = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null) return null;
            try {
                return m.Invoke(mb, null);
            } catch (TargetInvocationException e) {
                Report(e.InnerException);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }
    }
}
