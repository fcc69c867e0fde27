// Stand-in of the Unity engine: the host's side (frames, scenes, prefabs, input) and the engine's bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public const float FrameTime = 1f / 30f;

        public static string PersistentDataPath { get; set; } = DefaultDataPath;
        public static bool QuitRequested { get; internal set; }

        static string DefaultDataPath => Path.Combine(Path.GetTempPath(), "UnityStandIn");

        // Live objects in creation order (destroyed ones are swept at the end of each frame).
        internal static readonly List<Object> objects = new List<Object>();
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();

        internal static int frame;
        internal static double time, unscaledTime;
        static bool atEndOfFrame;

        internal static bool holding;  // a scene builder is running: Awake/OnEnable wait
        internal static readonly List<MonoBehaviour> held = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static AsyncOperation pendingLoad;

        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseUp;
        internal static Vector3 mousePosition;
        internal static int screenWidth = 1920, screenHeight = 1080;

        internal sealed class InvokeEntry
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double at, rate;
            internal bool cancelled;
        }

        // ---- host API ----

        // One frame of FrameTime seconds.
        public static void Step()
        {
            frame++;
            // Every frame lasts exactly FrameTime scaled by timeScale, whereas Unity measures the
            // real time between frames.
            Time.deltaTime = FrameTime * Time.timeScale;
            time += Time.deltaTime;
            unscaledTime += FrameTime;

            RunStarts();
            RunMessage(m => m.Update);
            RunCoroutines(false);
            RunInvokes();
            foreach (Component c in components.ToArray())
            {
                if (c.destroyed || (c is Behaviour b && !b.enabledField) || !c.gameObjectField.IsLive) continue;
                try { c.EngineFrame(); } catch (Exception e) { LogException(e); }
            }
            // Physics steps once per frame here, after Update and coroutines, whereas Unity steps
            // it at its fixed timestep before Update.
            Physics2D.EngineStep();
            RunMessage(m => m.LateUpdate);
            atEndOfFrame = true;
            RunCoroutines(true);
            atEndOfFrame = false;
            RunDestroys();
            if (pendingScene != null)
            {
                string name = pendingScene;
                AsyncOperation op = pendingLoad;
                pendingScene = null;
                pendingLoad = null;
                LoadScene(name);
                op.isDone = true;
            }
            keysDown.Clear();
            mouseUp = false;
            Sweep();
        }

        // Steps frames for that many seconds, or until Application.Quit.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Destroys every root not kept by DontDestroyOnLoad (nor an asset) and builds the scene at once.
        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
                throw new ArgumentException("Scene '" + name + "' is not registered.");
            foreach (GameObject g in gameObjects.ToArray())
                if (!g.destroyed && g.transform.parentField == null && !g.keepOnLoad && !g.isAssetRoot) DestroyNow(g);
            holding = true;
            try { build(); }
            finally { holding = false; }
            MonoBehaviour[] list = held.ToArray();
            held.Clear();
            foreach (MonoBehaviour mb in list) mb.held = false;
            foreach (MonoBehaviour mb in list)
                if (!mb.destroyed && mb.gameObjectField.IsLive) Wake(mb);
        }

        // An asset root: it and everything under it get no messages, are not found and survive scene loads.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            go.isAssetRoot = true;
            return go;
        }

        // Destroys everything (assets too) and clears the engine's state.
        public static void Reset()
        {
            foreach (GameObject g in gameObjects.ToArray())
                if (!g.destroyed && g.transform.parentField == null) DestroyNow(g);
            foreach (Object o in objects) o.destroyed = true;
            objects.Clear();
            gameObjects.Clear();
            components.Clear();
            held.Clear();
            startQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            pendingScene = null;
            pendingLoad = null;
            holding = false;
            atEndOfFrame = false;
            frame = 0;
            time = unscaledTime = 0;
            Time.timeScale = 1f;
            Time.deltaTime = FrameTime;
            keysDown.Clear();
            mouseUp = false;
            mousePosition = default;
            screenWidth = 1920;
            screenHeight = 1080;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Random.rng = new System.Random();
            QuitRequested = false;
            PersistentDataPath = DefaultDataPath;
            ResetPlugins();
        }

        // Input.GetKeyDown(key) is true during the next frame.
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        // Input.GetMouseButtonUp(0) is true during the next frame.
        public static void ReleaseMouse() => mouseUp = true;

        // Input.mousePosition becomes the screen point of that world position through Camera.main.
        public static void SetPointerWorld(Vector2 world)
        {
            Camera cam = Camera.main;
            Vector3 p = cam != null ? cam.WorldToScreenPoint(world) : (Vector3)world;
            mousePosition = new Vector3(p.x, p.y, 0f);
        }

        public static void SetScreen(int width, int height)
        {
            screenWidth = width;
            screenHeight = height;
        }

        // ---- for the rest of the stand-in ----

        // Calls the message (private too) on every MonoBehaviour of go, disabled ones included.
        internal static void SendMessageToAll(GameObject go, string method, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                MethodInfo m = Messages.Find(mb.GetType(), method, arg);
                if (m != null) Call(mb, m, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
        }

        // Every live component of type T on an active, non-asset GameObject, in creation order.
        internal static IEnumerable<T> LiveComponents<T>() => LiveComponents(typeof(T)).Cast<T>();

        internal static List<Object> LiveComponents(Type type)
        {
            var list = new List<Object>();
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed && c.gameObjectField.IsLive) list.Add(c);
            return list;
        }

        internal static AsyncOperation QueueScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            pendingScene = name;
            return pendingLoad = new AsyncOperation();
        }

        // ---- messages ----

        // Awake (once) and OnEnable of a behaviour on a live object; Start waits for the next frame.
        internal static void Wake(MonoBehaviour mb)
        {
            Messages m = Messages.Of(mb.GetType());
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, m.Awake);
                if (mb.destroyed || !mb.gameObjectField.IsLive) return;
            }
            if (mb.enabledField && !mb.running)
            {
                mb.running = true;
                Call(mb, m.OnEnable);
                if (!mb.started) startQueue.Add(mb);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.running) return;
            mb.running = false;
            Call(mb, Messages.Of(mb.GetType()).OnDisable);
        }

        // go became active in the hierarchy.
        internal static void ActivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.IsLive) return;
                if (c is MonoBehaviour mb && !mb.destroyed && !mb.held) Wake(mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfField && go.IsLive) ActivateTree(child.gameObject);
        }

        // go became inactive in the hierarchy: OnDisable, and its behaviours' coroutines stop.
        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelfField) DeactivateTree(child.gameObject);
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            return null;
        }

        // As Unity does, an exception in a script is written to the log and the frame goes on.
        internal static void LogException(Exception e) =>
            Console.Out.WriteLine(e.GetType().Name + ": " + e.Message + Environment.NewLine + e.StackTrace);

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                MonoBehaviour[] batch = startQueue.ToArray();
                startQueue.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || !mb.running || mb.started) continue;
                    mb.started = true;
                    if (Call(mb, Messages.Of(mb.GetType()).Start) is IEnumerator routine) mb.StartCoroutine(routine);
                }
            }
        }

        static void RunMessage(Func<Messages, MethodInfo> pick)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.running || !mb.started) continue;
                MethodInfo m = pick(Messages.Of(mb.GetType()));
                if (m != null) Call(mb, m);
            }
        }

        // ---- coroutines ----

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObjectField.IsLive) { c.done = true; continue; }
                bool ready;
                try { ready = Ready(c, endOfFrame); }
                catch (Exception e) { LogException(e); c.done = true; continue; }
                if (ready) Resume(c, endOfFrame);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && (!c.yieldedAtEnd || frame > c.yieldFrame);
                case WaitForSeconds _: return !endOfFrame && time >= c.resumeAt - 1e-6;
                case WaitUntil u: return !endOfFrame && frame > c.yieldFrame && u.predicate();
                case Coroutine nested: return !endOfFrame && nested.done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && frame > c.yieldFrame;
            }
        }

        internal static void Resume(Coroutine c, bool endOfFrame)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { LogException(e); more = false; }
            if (!more) { Finish(c, endOfFrame); return; }
            object wait = c.routine.Current;
            c.yieldFrame = frame;
            c.yieldedAtEnd = atEndOfFrame;
            if (wait is WaitForSeconds w) c.resumeAt = time + w.seconds;
            if (wait is IEnumerator nested) wait = c.owner.StartCoroutine(nested);
            c.wait = wait;
        }

        // A coroutine waiting for this one goes on in the same frame.
        static void Finish(Coroutine c, bool endOfFrame)
        {
            c.done = true;
            if (endOfFrame) return;
            foreach (Coroutine w in coroutines.ToArray())
                if (w.wait == c && !w.done && !w.owner.destroyed && w.owner.gameObjectField.IsLive) Resume(w, false);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)mb) c.done = true;
        }

        // ---- invokes ----

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled) continue;
                if (e.owner.destroyed) { e.cancelled = true; continue; }
                if (time < e.at - 1e-6) continue;
                if (e.rate > 0) e.at += e.rate; else e.cancelled = true;
                MethodInfo m = Messages.Find(e.owner.GetType(), e.method, null);
                if (m == null) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                else Call(e.owner, m);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        internal static void CancelInvokes(MonoBehaviour mb, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.owner == (object)mb && (method == null || e.method == method)) e.cancelled = true;
        }

        // ---- destruction ----

        static void RunDestroys()
        {
            var due = new List<Object>();
            destroyQueue.RemoveAll(d =>
            {
                if (d.at >= 0 && time < d.at - 1e-6) return false;
                due.Add(d.obj);
                return true;
            });
            foreach (Object o in due) DestroyNow(o);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.IsLive) DeactivateTree(go);
                    DestroyTree(go);
                    go.transform.Link(null);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c.gameObjectField.components.Remove(c);
                    break;
                default:
                    // Other objects, ScriptableObjects included, are only marked destroyed here,
                    // whereas Unity also sends a ScriptableObject its OnDisable and OnDestroy.
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Call(mb, Messages.Of(mb.GetType()).OnDestroy);
                StopCoroutines(mb);
                CancelInvokes(mb, null);
            }
            try { c.EngineDestroyed(); } catch (Exception e) { LogException(e); }
            c.destroyed = true;
        }

        static void Sweep()
        {
            objects.RemoveAll(o => o.destroyed);
            gameObjects.RemoveAll(o => o.destroyed);
            components.RemoveAll(o => o.destroyed);
        }

        // Unity's messages, found by name on the script's classes (private ones too).
        sealed class Messages
        {
            static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();
            static readonly Dictionary<(Type, string), MethodInfo> found = new Dictionary<(Type, string), MethodInfo>();
            /// <summary>
            /// FixedUpdate is never looked up, so a script's FixedUpdate never runs here, unlike in
            /// Unity.
            /// </summary>
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;

            internal static Messages Of(Type t)
            {
                if (cache.TryGetValue(t, out Messages m)) return m;
                return cache[t] = new Messages
                {
                    Awake = Find(t, "Awake", null), OnEnable = Find(t, "OnEnable", null), Start = Find(t, "Start", null),
                    Update = Find(t, "Update", null), LateUpdate = Find(t, "LateUpdate", null),
                    OnDisable = Find(t, "OnDisable", null), OnDestroy = Find(t, "OnDestroy", null),
                };
            }

            // A method of that name taking no argument, or one that accepts arg.
            internal static MethodInfo Find(Type type, string name, object arg)
            {
                Type argType = arg?.GetType();
                var key = (type, name + "/" + argType?.FullName);
                if (found.TryGetValue(key, out MethodInfo cached)) return cached;
                MethodInfo best = null;
                for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsAssignableFrom(argType)) { best = m; break; }
                        if (ps.Length == 0 && best == null) best = m;
                    }
                    if (best != null) break;
                }
                return found[key] = best;
            }
        }
    }
}
