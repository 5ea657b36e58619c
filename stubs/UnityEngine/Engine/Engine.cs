// Stand-in for the Unity engine: the frame loop, simulated time, coroutines, Invoke and the
// messages that Unity sends by name. The loop is deterministic: every frame advances Time.time
// by a fixed step and runs Start, FixedUpdate and the physics step, Update, Invoke, coroutines,
// LateUpdate, end-of-frame coroutines and pending destroys, in that order. Engine is this
// stand-in's own API for the host part (the example and the tests): it runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 0.02f;

        private static readonly List<GameObject> gameObjects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<float, Action>> timers = new List<KeyValuePair<float, Action>>();
        private static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>>();
        private static readonly Queue<Action> mainThreadQueue = new Queue<Action>();

        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.deltaTime = FrameTime;
            Time.time += FrameTime;
            RunQueuedActions();

            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started && b.isActiveAndEnabled))
            {
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            }
            // FixedUpdate and the physics step run exactly once per frame here. Unity runs them
            // zero or more times per frame, as many times as its fixed timestep fits into the real
            // time that has passed.
            Call("FixedUpdate");
            Physics.Step(FrameTime);
            Call("Update");
            RunTimers();
            RunCoroutines(false);
            Call("LateUpdate");
            RunCoroutines(true);
            RunDestroys();
            FrameCount++;
        }

        /// <summary>Runs frames until the condition holds; false if it still fails after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step();
            }
            return condition();
        }

        /// <summary>Runs frames for the given simulated time.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - FrameTime * 0.5f)
            {
                Step();
            }
        }

        /// <summary>Hands an action from another thread to the next frame.</summary>
        public static void RunOnMainThread(Action action)
        {
            lock (mainThreadQueue)
            {
                mainThreadQueue.Enqueue(action);
            }
        }

        /// <summary>Destroys every object and sets time back to zero, as a new run of the host would.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToList())
            {
                DestroyNow(go);
            }
            gameObjects.Clear();
            coroutines.Clear();
            timers.Clear();
            destroys.Clear();
            lock (mainThreadQueue)
            {
                mainThreadQueue.Clear();
            }
            Time.time = 0f;
            FrameCount = 0;
        }

        /// <summary>Takes a game object out of the scene as a prefab: it gets no messages and Instantiate copies it.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return gameObjects.Where(go => !go.isDestroyed).ToList();
        }

        internal static IEnumerable<T> All<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in gameObjects)
            {
                if (go.isDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T && !c.isDestroyed)
                    {
                        found.Add((T)c);
                    }
                }
            }
            return found;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return All<MonoBehaviour>().ToList();
        }

        private static void Call(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && b.isActiveAndEnabled)
                {
                    Messages.Send(b, message);
                }
            }
        }

        private static void RunQueuedActions()
        {
            while (true)
            {
                Action action;
                lock (mainThreadQueue)
                {
                    if (mainThreadQueue.Count == 0)
                    {
                        return;
                    }
                    action = mainThreadQueue.Dequeue();
                }
                Messages.Guard(action);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && c.gameObject.activeInHierarchy)
            {
                Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Messages.Send(b, "Awake");
            }
            if (b.enabled && !b.isDestroyed && b.gameObject.activeInHierarchy)
            {
                Messages.Send(b, "OnEnable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool wasActive)
        {
            bool active = go.activeInHierarchy;
            if (active == wasActive)
            {
                return;
            }
            foreach (MonoBehaviour b in Subtree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                if (active)
                {
                    Wake(b);
                }
                else
                {
                    StopCoroutines(b);
                    if (b.enabled && b.awoken)
                    {
                        Messages.Send(b, "OnDisable");
                    }
                }
            }
        }

        // The game objects under go whose active state follows go's.
        private static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf)
                {
                    foreach (GameObject g in Subtree(child.gameObject))
                    {
                        yield return g;
                    }
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour b = behaviour as MonoBehaviour;
            if (b != null && b.awoken && b.gameObject.activeInHierarchy)
            {
                Messages.Send(b, b.enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            destroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        private static void RunDestroys()
        {
            foreach (KeyValuePair<float, Object> entry in destroys.ToList())
            {
                if (entry.Key <= Time.time + FrameTime * 0.5f)
                {
                    destroys.Remove(entry);
                    DestroyNow(entry.Value);
                }
            }
        }

        // As in Unity, every component of the destroyed hierarchy gets its messages while the
        // others are still there; then the whole hierarchy goes.
        internal static void DestroyNow(Object obj)
        {
            if (!obj)
            {
                return;
            }
            GameObject go = obj as GameObject;
            List<Component> doomed = go == null ? new List<Component> { (Component)obj }
                : go.GetComponentsInChildren<Component>(true).ToList();
            foreach (MonoBehaviour b in doomed.OfType<MonoBehaviour>())
            {
                StopCoroutines(b);
                if (b.awoken && b.enabled && b.gameObject.activeInHierarchy)
                {
                    Messages.Send(b, "OnDisable");
                }
            }
            foreach (MonoBehaviour b in doomed.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                Messages.Send(b, "OnDestroy");
            }
            foreach (Component c in doomed)
            {
                c.isDestroyed = true;
                if (c is Transform)
                {
                    c.gameObject.isDestroyed = true;
                    gameObjects.Remove(c.gameObject);
                }
                else
                {
                    c.gameObject.components.Remove(c);
                }
            }
            if (go != null && go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float delay)
        {
            timers.Add(new KeyValuePair<float, Action>(Time.time + delay, () =>
            {
                if (owner)
                {
                    Messages.Send(owner, methodName);
                }
            }));
        }

        private static void RunTimers()
        {
            foreach (KeyValuePair<float, Action> timer in timers.ToList())
            {
                if (timer.Key <= Time.time + FrameTime * 0.5f)
                {
                    timers.Remove(timer);
                    timer.Value();
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner))
            {
                co.stopped = true;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.stopped || !co.owner)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (co.lastFrame == FrameCount && !(endOfFrame && co.waitFor is WaitForEndOfFrame))
                {
                    continue;
                }
                if (IsReady(co, endOfFrame))
                {
                    Advance(co);
                }
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            object wait = co.waitFor;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.time >= co.resumeTime - FrameTime * 0.5f;
            }
            if (wait is Coroutine)
            {
                return ((Coroutine)wait).done || ((Coroutine)wait).stopped;
            }
            if (wait is AsyncOperation)
            {
                return ((AsyncOperation)wait).isDone;
            }
            return true;
        }

        private static void Advance(Coroutine co)
        {
            co.lastFrame = FrameCount;
            while (!co.stopped && co.routines.Count > 0)
            {
                IEnumerator top = co.routines.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (!moved)
                {
                    co.routines.Pop();
                    continue;
                }
                object value = top.Current;
                if (value is IEnumerator)
                {
                    co.routines.Push((IEnumerator)value);
                    continue;
                }
                co.waitFor = value;
                if (value is WaitForSeconds)
                {
                    co.resumeTime = Time.time + ((WaitForSeconds)value).seconds;
                }
                return;
            }
            co.done = true;
        }
    }

    public static class Time
    {
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>
        /// Unity's Time.time and Time.deltaTime are read-only properties. Here they are plain
        /// fields: Engine.Step sets them, Engine.Reset puts time back to zero, and any other code
        /// can also write them.
        /// </summary>
        public static float time;
        public static float deltaTime;

        /// <summary>Real seconds since the program started, whatever the simulated time.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)clock.Elapsed.TotalSeconds; }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> routines = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeTime;
        internal int lastFrame;
        internal bool stopped;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            routines.Push(routine);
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

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }

    // Finds Unity's messages by name on a component's class and its bases, private ones too.
    internal static class Messages
    {
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo method;
            if (!cache.TryGetValue(key, out method))
            {
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
                }
                cache[key] = method;
            }
            return method;
        }

        /// <summary>Calls the message on the component if its class has it; a returned IEnumerator runs as a coroutine.</summary>
        internal static bool Send(Component c, string name, object argument = null)
        {
            MethodInfo method = Find(c.GetType(), name);
            if (method == null)
            {
                return false;
            }
            object[] args = method.GetParameters().Length == 0 ? null : new object[] { argument };
            Guard(() =>
            {
                object result = method.Invoke(c, args);
                if (result is IEnumerator && c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
                }
            });
            return true;
        }

        // As in Unity, an exception in a message is logged and the frame goes on.
        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
