// A stand-in for the Unity engine's player loop: scenes, frames, messages and coroutines.
// The host and the tests drive it with AddScene, LoadScene, Frame and Run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Simulates the player loop as shared static state. Register collects new objects into
    /// sceneObjects, and into pending while a scene builder runs, so that they wake only after it.
    /// Frame advances time and resource requests, then runs Start, Update, coroutines, LateUpdate,
    /// queued destruction, OnGUI and end-of-frame coroutines in that order. Message methods are
    /// found by reflection and cached by type, name and argument type. Exceptions from messages and
    /// coroutine steps are counted and printed rather than thrown on.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<ResourceRequest> requests = new List<ResourceRequest>();
        internal static int assetMode;
        static int building;
        static List<GameObject> pending = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string sceneToLoad;
        static bool quitSent;
        static int phase;

        public static string sceneName { get; private set; }
        public static bool quitRequested { get; internal set; }
        public static int frameCount { get; private set; }
        // Exceptions thrown by messages and coroutines, which the engine reports and survives.
        public static int exceptionCount { get; private set; }

        public static void AddScene(string name, Action builder)
        {
            scenes[name] = builder;
        }

        // Loads a scene now: objects not kept with DontDestroyOnLoad go, the builder lays out the
        // new ones, then they get Awake and OnEnable.
        public static void LoadScene(string name)
        {
            Action builder;
            if (!scenes.TryGetValue(name, out builder))
            {
                Console.Error.WriteLine("Scene '" + name + "' couldn't be loaded: it is not added.");
                return;
            }
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.transform.parent == null && !go.keptOnLoad)
                {
                    DestroyNow(go);
                }
            }
            sceneName = name;
            building++;
            try
            {
                builder();
            }
            finally
            {
                building--;
            }
            List<GameObject> built = pending;
            pending = new List<GameObject>();
            foreach (GameObject go in built)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    AwakeObject(go);
                }
            }
        }

        internal static void RequestLoad(string name)
        {
            sceneToLoad = name;
        }

        // Runs frames until Application.Quit() was called, then sends OnApplicationQuit, or until
        // maxFrames. Frames stepped one by one go on after a quit and send nothing.
        public static int Run(int maxFrames)
        {
            int frames = 0;
            while (!quitRequested && frames < maxFrames)
            {
                Frame();
                frames++;
            }
            if (quitRequested && !quitSent)
            {
                quitSent = true;
                foreach (MonoBehaviour b in LiveBehaviours())
                {
                    Call(b, "OnApplicationQuit", null, false);
                }
            }
            return frames;
        }

        /// <summary>
        /// This loop sends only Update, LateUpdate and a single OnGUI to each started behaviour,
        /// unlike Unity, which also runs FixedUpdate with its physics steps and calls OnGUI once
        /// per GUI event, often several times a frame.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.Advance();
            foreach (ResourceRequest request in requests.ToArray())
            {
                request.Tick();
            }
            requests.RemoveAll(r => r.isDone);

            RunStarts();
            Broadcast("Update");
            phase++;
            ResumeCoroutines(false);
            RunStarts();
            Broadcast("LateUpdate");
            DestroyQueued();
            Broadcast("OnGUI");
            phase++;
            ResumeCoroutines(true);
            GUI.clicks.Clear();
            Input.EndFrame();
            DestroyQueued();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        // Start comes before a behaviour's first Update: at the frame's beginning, and after the
        // coroutines for what they and the updates made.
        static void RunStarts()
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (!b.started && IsRunning(b))
                {
                    b.started = true;
                    IEnumerator routine = Call(b, "Start", null, false) as IEnumerator;
                    if (routine != null)
                    {
                        StartCoroutine(b, routine);
                    }
                }
            }
        }

        // Objects destroyed during the frame go after the updates and before the end of the frame.
        static void DestroyQueued()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        // Destroys every object, kept ones too, and clears the engine's state, so that each test
        // starts from nothing.
        public static void Reset()
        {
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            destroyQueue.Clear();
            coroutines.Clear();
            requests.Clear();
            pending.Clear();
            sceneToLoad = null;
            sceneName = null;
            quitRequested = false;
            quitSent = false;
            exceptionCount = 0;
            Time.timeScale = 1f;
            Time.Restart();
            Input.Clear();
            Screen.SetResolution(1280, 720, true);
            PlayerPrefs.DeleteAll();
            Resources.Clear();
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in sceneObjects.ToArray())
            {
                foreach (Component c in go.components.ToArray())
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null)
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        static bool IsRunning(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.go.activeInHierarchy;
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (b.started && IsRunning(b))
                {
                    Call(b, message, null, false);
                }
            }
        }

        internal static void Register(GameObject go)
        {
            if (assetMode > 0)
            {
                go.isAsset = true;
                return;
            }
            sceneObjects.Add(go);
            if (building > 0)
            {
                pending.Add(go);
            }
        }

        internal static bool Awakable(GameObject go)
        {
            return !go.isAsset && building == 0 && !go.destroyed && go.activeInHierarchy;
        }

        internal static void ComponentAdded(Component c)
        {
            if (Awakable(c.go))
            {
                AwakeComponent(c);
            }
        }

        internal static void AwakeObject(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                AwakeComponent(c);
            }
        }

        static void AwakeComponent(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b == null || b.destroyed)
            {
                return;
            }
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null, false);
            }
            if (b.enabled && !b.enableSent && !b.destroyed && b.go.activeInHierarchy)
            {
                b.enableSent = true;
                Call(b, "OnEnable", null, false);
            }
        }

        static void DisableComponent(MonoBehaviour b)
        {
            StopCoroutines(b);
            if (b.enableSent)
            {
                b.enableSent = false;
                Call(b, "OnDisable", null, false);
            }
        }

        internal static void ActivityChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset || (nowActive && !Awakable(go)))
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null)
                {
                    continue;
                }
                if (nowActive)
                {
                    AwakeComponent(b);
                }
                else
                {
                    DisableComponent(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    ActivityChanged(child.gameObject, nowActive);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b == null || b.go == null || !Awakable(b.go))
            {
                return;
            }
            if (b.enabled)
            {
                AwakeComponent(b);
            }
            else if (b.enableSent)
            {
                b.enableSent = false;
                Call(b, "OnDisable", null, false);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    ActivityChanged(go, false);
                }
                DestroyTree(go);
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.RemoveAll(t => ReferenceEquals(t, go.transform));
                }
            }
            else if (component != null)
            {
                // A Transform passed here is left alone without any message in this stub, whereas
                // Unity refuses to destroy a Transform and logs an error.
                if (component is Transform)
                {
                    return;
                }
                MonoBehaviour b = component as MonoBehaviour;
                if (b != null)
                {
                    DisableComponent(b);
                    if (b.awoken)
                    {
                        Call(b, "OnDestroy", null, false);
                    }
                }
                component.go.components.RemoveAll(c => ReferenceEquals(c, component));
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
                Resources.Forget(obj);
            }
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null)
                {
                    StopCoroutines(b);
                    if (b.awoken)
                    {
                        Call(b, "OnDestroy", null, false);
                    }
                }
                c.destroyed = true;
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            go.destroyed = true;
            sceneObjects.RemoveAll(o => ReferenceEquals(o, go));
        }

        // Calls a message method by name, whatever its visibility, from the object's class up.
        internal static object Call(MonoBehaviour b, string name, object arg, bool hasArg)
        {
            MethodInfo method = FindMethod(b.GetType(), name, hasArg ? arg : null, hasArg);
            if (method == null)
            {
                return null;
            }
            try
            {
                object[] args = method.GetParameters().Length == 1 ? new object[] { arg } : null;
                return method.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        static MethodInfo FindMethod(Type type, string name, object arg, bool hasArg)
        {
            string key = type.FullName + "." + name + (hasArg ? "(" + (arg == null ? "null" : arg.GetType().FullName) + ")" : "");
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
            {
                return found;
            }
            MethodInfo withoutArg = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethod)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                    {
                        found = m;
                        break;
                    }
                    if (ps.Length == 0 && withoutArg == null)
                    {
                        withoutArg = m;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            found = found ?? withoutArg;
            methods[key] = found;
            return found;
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool hasArg)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && FindMethod(b.GetType(), name, arg, hasArg) != null)
                {
                    received = true;
                    Call(b, name, arg, hasArg);
                }
            }
            if (!received)
            {
                Console.Error.WriteLine("SendMessage " + name + " has no receiver!");
            }
        }

        internal static void Report(Exception e)
        {
            exceptionCount++;
            Console.Error.WriteLine(e.ToString());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.go == null || !owner.go.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner == owner)
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        static void Step(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                foreach (Coroutine waiting in coroutines.ToArray())
                {
                    if (waiting.wait == co && !waiting.done)
                    {
                        Step(waiting);
                    }
                }
                return;
            }
            co.wait = co.routine.Current;
            co.stepFrame = frameCount;
            co.stepPhase = phase;
            WaitForSeconds seconds = co.wait as WaitForSeconds;
            if (seconds != null)
            {
                co.resumeTime = Time.time + seconds.seconds;
            }
            IEnumerator nested = co.wait as IEnumerator;
            if (nested != null)
            {
                co.wait = StartCoroutine(co.owner, nested);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object wait = co.wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame && phase > co.stepPhase;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait == null)
            {
                return frameCount > co.stepFrame;
            }
            if (wait is WaitForSeconds)
            {
                return frameCount > co.stepFrame && Time.time >= co.resumeTime;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return frameCount > co.stepFrame;
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, endOfFrame))
                {
                    Step(co);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal object wait;
        internal int stepFrame;
        internal int stepPhase;
        internal float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
