// Stand-in for the Unity engine's player loop. One Step is one frame of 1/60 s: task continuations queued by
// the scripts, Start, Update, coroutines, Invoke/InvokeRepeating, tweens, the engine components' own work,
// physics, LateUpdate, WaitForEndOfFrame, OnGUI, then the objects that Destroy marked go and a requested scene
// loads. Awake/OnEnable/OnDisable follow the objects' active state as it changes (Sync).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>
        /// Unity's frame time follows the real frame rate; here every frame takes exactly 1/60 s,
        /// so Run(1f) steps 60 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal sealed class Invocation
        {
            internal readonly string method;
            internal float time;
            internal readonly float repeat;

            internal Invocation(string method, float time, float repeat)
            {
                this.method = method;
                this.time = time;
                this.repeat = repeat;
            }
        }

        sealed class FrameScheduler : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();

            protected override void QueueTask(Task task)
            {
                lock (queue)
                {
                    queue.Enqueue(task);
                }
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return !taskWasPreviouslyQueued && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (queue)
                {
                    return queue.ToArray();
                }
            }

            internal void RunQueued()
            {
                Task[] now;
                lock (queue)
                {
                    now = queue.ToArray();
                    queue.Clear();
                }
                foreach (Task t in now)
                {
                    TryExecuteTask(t);
                    if (t.IsFaulted)
                    {
                        Report(t.Exception.InnerException, null, "task");
                    }
                }
            }

            internal void Run(Action action)
            {
                var t = new Task(action);
                t.RunSynchronously(this);
                if (t.IsFaulted)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
                }
            }
        }

        sealed class Suspension : IDisposable
        {
            public void Dispose()
            {
                suspended--;
            }
        }

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static readonly FrameScheduler scheduler = new FrameScheduler();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int suspended;

        /// Engine systems that advance once a frame after the invokes (LeanTween's tweens).
        internal static event Action Tweens;

        /// Runs after LateUpdate and the end-of-frame coroutines: the OnGUI pass (see GUILayout).
        internal static Action<List<MonoBehaviour>> GuiPass;

        /// A scene load requested this frame, done at its end.
        internal static Action PendingLoad;

        /// Errors in the scripts print here as they happen, as the engine's console would show them.
        internal static void Report(Exception e, Object where, string what)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null)
            {
                e = tie.InnerException;
            }
            string at = where == null ? "" : " in " + where.GetType().Name + "." + what;
            Debug.Output("Exception" + at + ": " + e.GetType().Name + ": " + e.Message + FirstFrames(e));
        }

        /// <summary>
        /// Unity's console shows the whole stack trace; here the message keeps at most the first
        /// three non-blank lines of it.
        /// </summary>
        static string FirstFrames(Exception e)
        {
            string trace = e.StackTrace ?? "";
            var lines = trace.Split('\n');
            var keep = new List<string>();
            foreach (string l in lines)
            {
                if (keep.Count < 3 && l.Trim().Length > 0)
                {
                    keep.Add(l.Trim());
                }
            }
            return keep.Count == 0 ? "" : " [" + string.Join(" | ", keep) + "]";
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static List<GameObject> LiveObjects()
        {
            var live = new List<GameObject>(objects.Count);
            foreach (GameObject go in objects)
            {
                if (!go.destroyed)
                {
                    live.Add(go);
                }
            }
            return live;
        }

        /// While a scene or a copy is being built, Awake/OnEnable wait until it is whole (as the engine's loader does).
        public static IDisposable Suspend()
        {
            suspended++;
            return new Suspension();
        }

        /// Runs an action on the frame loop, as the engine runs input events: task continuations it starts queue here.
        public static void RunOnLoop(Action action)
        {
            scheduler.Run(action);
        }

        /// One frame.
        public static void Step()
        {
            scheduler.RunQueued();
            scheduler.Run(Frame);
        }

        /// Frames for the given seconds of game time.
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < n; i++)
            {
                Step();
            }
        }

        static List<MonoBehaviour> Behaviours(bool needEnabled)
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed && mb.awoken && (!needEnabled || mb.enabled))
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static bool Live(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        static void Frame()
        {
            foreach (MonoBehaviour mb in Behaviours(true))
            {
                if (!mb.started && Live(mb))
                {
                    mb.started = true;
                    if (CallByNameResult(mb, "Start", null) is IEnumerator routine && Live(mb))
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
            foreach (MonoBehaviour mb in Behaviours(true))
            {
                if (mb.started && Live(mb))
                {
                    CallIfPresent(mb, "Update");
                }
            }
            foreach (MonoBehaviour mb in Behaviours(false))
            {
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (co.Ready && !mb.destroyed && mb.gameObject.activeInHierarchy)
                    {
                        co.Advance();
                    }
                }
            }
            RunInvokes();
            Tweens?.Invoke();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && (!(c is Behaviour b) || b.enabled))
                    {
                        try
                        {
                            c.EngineUpdate();
                            // In Unity, FixedUpdate and physics run before Update, on a fixed step
                            // that may run zero or several times a frame; here the engine
                            // components' physics runs once a frame, after Update, coroutines,
                            // invokes and tweens.
                            c.EnginePhysics();
                        }
                        catch (Exception e)
                        {
                            Report(e, c, "EngineUpdate");
                        }
                    }
                }
            }
            foreach (MonoBehaviour mb in Behaviours(true))
            {
                if (mb.started && Live(mb))
                {
                    CallIfPresent(mb, "LateUpdate");
                }
            }
            // Unity resumes WaitForEndOfFrame after rendering and OnGUI; here it resumes before
            // the OnGUI pass.
            foreach (MonoBehaviour mb in Behaviours(false))
            {
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    if (co.endOfFrame && !co.done && mb.gameObject.activeInHierarchy)
                    {
                        co.endOfFrame = false;
                        co.Advance();
                    }
                }
            }
            GuiPass?.Invoke(Behaviours(true));
            DestroyDue();
            Action load = PendingLoad;
            PendingLoad = null;
            if (load != null)
            {
                load();
                DestroyDue();
            }
            Input.EndFrame();
            Time.frame++;
        }

        static void RunInvokes()
        {
            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed)
                    {
                        continue;
                    }
                    foreach (Invocation inv in mb.invokes.ToArray())
                    {
                        if (inv.time > Time.time + 0.0001f || !mb.invokes.Contains(inv))
                        {
                            continue;
                        }
                        if (inv.repeat > 0f)
                        {
                            inv.time += inv.repeat;
                        }
                        else
                        {
                            mb.invokes.Remove(inv);
                        }
                        CallByName(mb, inv.method, null);
                    }
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name), out MethodInfo found))
                {
                    return found;
                }
                MethodInfo m = null;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                {
                    foreach (MethodInfo cand in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (cand.Name == name && cand.GetParameters().Length <= 1)
                        {
                            if (m == null || cand.GetParameters().Length == 0)
                            {
                                m = cand;
                            }
                        }
                    }
                }
                methods[(type, name)] = m;
                return m;
            }
        }

        static void CallIfPresent(MonoBehaviour mb, string name)
        {
            if (FindMethod(mb.GetType(), name) != null)
            {
                CallByNameResult(mb, name, null);
            }
        }

        /// Calls a method by name (private ones too), as Invoke, SendMessage and the engine's messages do.
        internal static bool CallByName(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return false;
            }
            CallByNameResult(mb, name, value);
            return true;
        }

        internal static object CallByNameResult(MonoBehaviour mb, string name, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
                return m.Invoke(mb, args);
            }
            catch (Exception e)
            {
                Report(e, mb, name);
                return null;
            }
        }

        /// Brings Awake, OnEnable and OnDisable up to date for an object and its children.
        internal static void Sync(GameObject go)
        {
            if (suspended > 0 || go == null || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed)
                {
                    continue;
                }
                if (go.activeInHierarchy && !mb.awoken)
                {
                    mb.awoken = true;
                    CallIfPresent(mb, "Awake");
                }
                bool shouldEnable = mb.awoken && mb.enabled && !mb.destroyed && go.activeInHierarchy;
                if (shouldEnable && !mb.enabledState)
                {
                    mb.enabledState = true;
                    CallIfPresent(mb, "OnEnable");
                }
                else if (!shouldEnable && mb.enabledState)
                {
                    mb.enabledState = false;
                    CallIfPresent(mb, "OnDisable");
                }
                if (!go.activeInHierarchy)
                {
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Sync(child.gameObject);
            }
        }

        /// After a scene is built: every object comes alive.
        internal static void SyncAll()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null)
                {
                    Sync(go);
                }
            }
        }

        internal static void MarkForDestroy(Object obj, float when)
        {
            toDestroy.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static void DestroyDue()
        {
            foreach (var pair in toDestroy.ToArray())
            {
                if (pair.Value <= Time.time + 0.0001f)
                {
                    toDestroy.Remove(pair);
                    if (!pair.Key.destroyed)
                    {
                        DestroyNow(pair.Key);
                    }
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                if (go.transform.parent_ != null)
                {
                    go.transform.parent_.children.Remove(go.transform);
                }
                objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledState)
                {
                    mb.enabledState = false;
                    CallIfPresent(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    CallIfPresent(mb, "OnDestroy");
                }
                mb.StopAllCoroutines();
                mb.invokes.Clear();
            }
            c.destroyed = true;
        }

        /// Destroys every object but those kept by DontDestroyOnLoad (a scene load).
        internal static void ClearScene()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed)
                {
                    DestroyNow(go);
                }
            }
            toDestroy.Clear();
        }

        /// Destroys everything, DontDestroyOnLoad objects too, and sets the clock back: a fresh start for a test.
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null && !go.destroyed)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            toDestroy.Clear();
            scheduler.RunQueued();
            PendingLoad = null;
            Input.EndFrame();
            Time.frame = 0;
        }
    }
}
