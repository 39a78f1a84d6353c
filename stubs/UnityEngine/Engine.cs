// Stand-in for Unity's player loop (the host, not a Unity type): it keeps the live objects and
// runs each frame as Unity does, with a fixed frame time so that runs repeat exactly:
// pending Start, FixedUpdate with the physics step and WaitForFixedUpdate, Update, coroutines,
// LateUpdate, OnGUI, the renderers' visibility, a pending scene load, and Destroy at the end of the frame.
// A message or coroutine that throws is reported (as Unity logs it) and the frame goes on.
// Tests and the start program drive it with Step(), Run(seconds), RunUntil(...) and Reset().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 0.02f;

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly HashSet<GameObject> registered = new HashSet<GameObject>();
        private static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        public static int frame { get; private set; }

        // Changes whenever an object is activated, deactivated, moved in the tree or destroyed,
        // so that activeInHierarchy is worked out again only then.
        internal static int hierarchyVersion;
        public static int fixedStep { get; private set; }

        // What the game asked of the host.
        public static bool quitRequested { get; internal set; }
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static readonly List<string> log = new List<string>();
        public static bool echoLog;

        // The host's settings, which a test or the start program may change.
        public static string persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Inked");
        public static bool debugBuild;
        public static int sceneLoadFrames = 2; // frames an asynchronous scene load takes
        public static SystemLanguage systemLanguage = SystemLanguageOfMachine();

        // Builds the contents of a scene being loaded, as the scene file would (a test's own).
        public static Action<string> sceneBuilder;

        // Stand-ins with static state register here to be cleared by Reset().
        public static event Action onReset;

        internal static void Register(GameObject go)
        {
            if (registered.Add(go))
            {
                objects.Add(go);
            }
        }

        // A prefab: an asset object outside the scene (never active there) that the game
        // instantiates; a test builds it as the prefab file would.
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name, false, false);
            go.isAsset = true;
            hierarchyVersion++;
            return go;
        }

        internal static bool IsRegistered(GameObject go) { return registered.Contains(go); }

        internal static List<GameObject> AllGameObjects() { return objects.Where(go => !go.isDestroyed).ToList(); }

        // Sends a message found by name on the target's class or its bases, private ones too.
        // Returns whether the target has it. A returned IEnumerator runs as a coroutine.
        public static bool SendMessage(object target, string methodName, object argument = null)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName);
            if (method == null)
            {
                return false;
            }
            try
            {
                object[] args = method.GetParameters().Length == 0 ? null : new[] { argument };
                object result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                ReportException(e.InnerException, target as Object);
            }
            return true;
        }

        internal static bool HasMethod(Type type, string methodName) { return FindMethod(type, methodName) != null; }

        private static MethodInfo FindMethod(Type type, string methodName)
        {
            (Type, string) key = (type, methodName);
            if (methodCache.TryGetValue(key, out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
                    .OrderByDescending(m => m.GetParameters().Length)
                    .FirstOrDefault();
            }
            methodCache[key] = found;
            return found;
        }

        internal static void ReportException(Exception e, Object context)
        {
            exceptions.Add(e);
            Console.Error.WriteLine("Exception in " + (context != null ? context.GetType().Name + " on " + context.name : "?") + ": " + e);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
        }

        // Destroys every root object with its tree (a scene load leaves those kept on load).
        internal static void DestroyRoots(bool keptOnLoadToo)
        {
            foreach (GameObject go in AllGameObjects())
            {
                if (go.transform.parent == null && (keptOnLoadToo || !go.keptOnLoad))
                {
                    DestroyNow(go);
                }
            }
        }

        private static void FlushDestroyed()
        {
            foreach (KeyValuePair<Object, double> entry in destroyQueue.ToArray())
            {
                if (entry.Value <= Time.timeAsDouble + 1E-6)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed)
            {
                return;
            }
            hierarchyVersion++;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    go.DeactivateTree();
                }
                DestroyTree(go);
                go.transform.SetParent(null, false);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.gameObject.activeInHierarchy)
                    {
                        mb.OnDeactivated();
                    }
                    if (mb.awakened)
                    {
                        SendMessage(mb, "OnDestroy");
                    }
                }
                c.isDestroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.isDestroyed = true;
            }
            hierarchyVersion++;
        }

        // OnDestroy goes to the whole tree before any of it is destroyed, so each can still reach the rest.
        private static void DestroyTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.awakened)
                        {
                            SendMessage(mb, "OnDestroy");
                        }
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    c.isDestroyed = true;
                }
                g.isDestroyed = true;
                registered.Remove(g);
                objects.Remove(g);
            }
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            foreach (Transform child in go.transform.Children())
            {
                CollectTree(child.gameObject, tree);
            }
            tree.Add(go);
        }

        // The enabled, awake behaviours of active objects; with a message, only those whose class
        // has it.
        private static List<MonoBehaviour> LiveBehaviours(string message = null)
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb && mb.enabledFlag && mb.awakened && !mb.isDestroyed
                        && (message == null || HasMethod(mb.GetType(), message)))
                    {
                        live.Add(mb);
                    }
                }
            }
            return live;
        }

        private static void CallStarts()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb.started && !mb.isDestroyed)
                {
                    mb.started = true;
                    SendMessage(mb, "Start");
                }
            }
        }

        private static void CallOnStarted(string message)
        {
            foreach (MonoBehaviour mb in LiveBehaviours(message))
            {
                if (mb.started && !mb.isDestroyed && mb.enabledFlag && mb.gameObject.activeInHierarchy)
                {
                    SendMessage(mb, message);
                }
            }
        }

        // One frame of the player loop.
        public static void Step()
        {
            frame++;
            Time.BeginFrame(frameTime);
            FlushDestroyed();
            CallStarts();
            while (Time.timeScale > 0f && Time.fixedTimeAsDouble + Time.fixedDeltaTime <= Time.timeAsDouble + 1E-6)
            {
                Time.BeginFixedStep();
                fixedStep++;
                CallOnStarted("FixedUpdate");
                Physics.Simulate();
                foreach (Coroutine c in coroutines.ToArray())
                {
                    c.ResumeAfterFixedUpdate();
                }
                Time.EndFixedStep();
            }
            CallStarts();
            CallOnStarted("Update");
            foreach (AsyncOperation operation in operations.ToArray())
            {
                operation.Tick();
                if (operation.isDone)
                {
                    operations.Remove(operation);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Ready())
                {
                    c.Resume();
                }
            }
            CallOnStarted("LateUpdate");
            CallOnStarted("OnGUI");
            Renderer.UpdateVisibility();
            FlushDestroyed();
            UnityEngine.SceneManagement.SceneManager.LoadPendingScene();
        }

        // Runs the loop for this much unscaled time, or until the game quits.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / frameTime);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                Step();
            }
        }

        // Runs the loop until the condition holds (true) or the time runs out (false).
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Round(maxSeconds / frameTime);
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        // Empties the world and puts the host back as it starts.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
            {
                go.isDestroyed = true;
                foreach (Component c in go.components)
                {
                    c.isDestroyed = true;
                }
            }
            objects.Clear();
            registered.Clear();
            hierarchyVersion++;
            destroyQueue.Clear();
            coroutines.Clear();
            operations.Clear();
            exceptions.Clear();
            log.Clear();
            frame = 0;
            fixedStep = 0;
            quitRequested = false;
            debugBuild = false;
            sceneLoadFrames = 2;
            sceneBuilder = null;
            systemLanguage = SystemLanguageOfMachine();
            Time.ResetClock();
            Random.InitState(0);
            UnityEngine.SceneManagement.SceneManager.ResetScenes();
            onReset?.Invoke();
        }

        // The language of this machine, as Unity reads it from the system.
        private static SystemLanguage SystemLanguageOfMachine()
        {
            switch (System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "es": return SystemLanguage.Spanish;
                case "fr": return SystemLanguage.French;
                case "de": return SystemLanguage.German;
                case "it": return SystemLanguage.Italian;
                case "pt": return SystemLanguage.Portuguese;
                case "ja": return SystemLanguage.Japanese;
                case "zh": return SystemLanguage.Chinese;
                case "pl": return SystemLanguage.Polish;
                case "ru": return SystemLanguage.Russian;
                default: return SystemLanguage.English;
            }
        }
    }

    public static class Time
    {
        private static double clock;
        private static double fixedClock;
        private static double realClock;
        private static double levelLoadClock;
        private static float frameDelta;
        private static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static double timeAsDouble { get { return inFixedStep ? fixedClock : clock; } }
        internal static double fixedTimeAsDouble { get { return fixedClock; } }
        internal static double realtimeAsDouble { get { return realClock; } }

        public static float time { get { return (float)timeAsDouble; } }
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta * timeScale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledDeltaTime { get { return frameDelta; } }
        public static float realtimeSinceStartup { get { return (float)realClock; } }
        public static float timeSinceLevelLoad { get { return (float)(clock - levelLoadClock); } }

        internal static void BeginFrame(float delta)
        {
            frameDelta = delta;
            clock += delta * timeScale;
            realClock += delta;
        }

        internal static void BeginFixedStep()
        {
            fixedClock += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep() { inFixedStep = false; }

        internal static void LevelLoaded() { levelLoadClock = clock; }

        internal static void ResetClock()
        {
            clock = fixedClock = realClock = levelLoadClock = 0;
            frameDelta = 0f;
            inFixedStep = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                System.IO.Directory.CreateDirectory(Engine.persistentDataPath);
                return Engine.persistentDataPath;
            }
        }

        public static SystemLanguage systemLanguage { get { return Engine.systemLanguage; } }

        public static int targetFrameRate { get; set; } = -1;

        // The player shuts down: the loop stops and every object is destroyed (OnDisable, OnDestroy).
        public static void Quit()
        {
            if (Engine.quitRequested)
            {
                return;
            }
            Engine.quitRequested = true;
            Engine.DestroyRoots(true);
        }

        // The renderer is a stand-in, so the screenshot is a blank image of the screen's size.
        public static void CaptureScreenshot(string filename, int superSize)
        {
            int factor = Math.Max(1, superSize);
            BlankImage.WritePng(filename, Screen.width * factor, Screen.height * factor);
        }

        public static void CaptureScreenshot(string filename) { CaptureScreenshot(filename, 1); }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Engine.debugBuild; } }

        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }

        private static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            Engine.log.Add(line);
            if (Engine.echoLog)
            {
                Console.WriteLine(line);
            }
        }
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Polish = 27,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41
    }
}
