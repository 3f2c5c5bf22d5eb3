// Stand-in for the Unity player loop (Unity engine): the host calls Frame() to run one frame:
// work posted to the main thread, Start, Update, coroutines, per-frame ticks (tweens, animators),
// LateUpdate, end-of-frame coroutines and the destroys queued during the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly MainThreadContext context = new MainThreadContext();

        /// <summary>Runs each frame after Update, with the frame's delta time: DOTween and Animator hook here.</summary>
        public static event Action<float> Ticking;

        /// <summary>The main thread's context: installed on the thread that runs the frames.</summary>
        public static SynchronizationContext MainContext
        {
            get
            {
                context.Thread = Thread.CurrentThread;
                if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
                return context;
            }
        }

        /// <summary>Whether the caller runs on the thread that runs the frames.</summary>
        public static bool IsMainThread => context.Thread == Thread.CurrentThread;

        /// <summary>Queues work for the main loop; safe from any thread.</summary>
        public static void Post(Action action) => context.Post(_ => action(), null);

        /// <summary>Number of posted continuations and running HTTP calls not handled yet.</summary>
        public static int Pending => context.Count + pendingWork;

        private static int pendingWork;
        public static void BeginWork() => Interlocked.Increment(ref pendingWork);
        public static void EndWork() => Interlocked.Decrement(ref pendingWork);

        /// <summary>Clears the scene and every pending thing (used by tests between scenes).</summary>
        public static void Reset()
        {
            foreach (var g in GameObject.Roots().ToList()) g.DestroyNow();
            foreach (var o in Object.live.ToList()) o.DestroyNow();
            behaviours.Clear();
            routines.Clear();
            toDestroy.Clear();
            Ticking = null;
            Time.Reset();
            Input.Reset();
            XR.InputDevices.Reset();
        }

        internal static void Register(Behaviour behaviour) => behaviours.Add(behaviour);
        internal static void Unregister(Behaviour behaviour) => behaviours.Remove(behaviour);
        internal static void QueueDestroy(Object obj) { if (!toDestroy.Contains(obj)) toDestroy.Add(obj); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return methods[(type, name)] = found;
        }

        /// <summary>Calls a lifecycle message if the behaviour has it; an exception is logged, as the engine does.</summary>
        internal static object SendMessage(Behaviour target, string message)
        {
            var method = FindMethod(target.GetType(), message);
            if (method == null) return null;
            try
            {
                var result = method.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour m && message == "Start") m.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public static Coroutine StartRoutine(IEnumerator routine) => StartRoutine(routine, null);

        internal static Coroutine StartRoutine(IEnumerator routine, MonoBehaviour owner)
        {
            var coroutine = new Coroutine(routine, owner);
            owner?.coroutines.Add(coroutine);
            routines.Add(coroutine);
            coroutine.Step(false);
            return coroutine;
        }

        internal static void Delay(float seconds, Action action)
        {
            StartRoutine(DelayRoutine(seconds, action));
        }

        private static IEnumerator DelayRoutine(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            _ = MainContext;
            Time.Advance(deltaTime);
            context.RunPending();
            foreach (var b in behaviours.ToList())
            {
                if (!b.started && b.isActiveAndEnabled && b.awoken)
                {
                    b.started = true;
                    SendMessage(b, "Start");
                }
            }
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) SendMessage(b, "Update");
            StepRoutines(false);
            if (Ticking != null)
            {
                // Each tween or animator on its own: an exception from one is logged, as the engine does.
                foreach (Action<float> tick in Ticking.GetInvocationList())
                {
                    try { tick(deltaTime); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
            foreach (var b in behaviours.ToList())
                if (b.started && b.isActiveAndEnabled) SendMessage(b, "LateUpdate");
            StepRoutines(true);
            context.RunPending();
            foreach (var o in toDestroy.ToList()) o.DestroyNow();
            toDestroy.Clear();
        }

        private static void StepRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (r.Finished) routines.Remove(r);
                else if (endOfFrame || r.startFrame != Time.frameCount) r.Step(endOfFrame);
            }
        }

        /// <summary>Runs frames until nothing is pending (posted work, HTTP calls), at least a few frames, at most the given time.</summary>
        public static void Settle(float maxSeconds = 30f)
        {
            var started = DateTime.UtcNow;
            int quiet = 0;
            while (quiet < 5 && (DateTime.UtcNow - started).TotalSeconds < maxSeconds)
            {
                Frame();
                if (Pending == 0) quiet++;
                else
                {
                    quiet = 0;
                    Thread.Sleep(1);
                }
            }
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public Thread Thread;

            public int Count { get { lock (queue) return queue.Count; } }

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue) queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == Thread) d(state);
                else Post(d, state);
            }

            public void RunPending()
            {
                int count = Count;
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue) item = queue.Dequeue();
                    try { item.d(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
