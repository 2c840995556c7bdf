// Stand-in for UniTask's Cysharp.Threading.Tasks.PlayerLoopHelper: the queues that the engine's frame loop drains at each PlayerLoopTiming.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public static class PlayerLoopHelper
    {
        const int TimingCount = 16;

        static int mainThreadId = -1;
        static SynchronizationContext unitySynchronizationContext;
        static long frameCount;
        static volatile bool isInjected;
        static Timer fallbackTimer;
        static int fallbackRunning;

        static readonly ConcurrentQueue<Action>[] actionQueues = CreateQueues<Action>();
        static readonly ConcurrentQueue<Func<bool>>[] pendingLoopItems = CreateQueues<Func<bool>>();
        static readonly List<Func<bool>>[] loopItems = CreateLists();
        static readonly object fallbackGate = new object();
        static readonly object runGate = new object();

        public static int MainThreadId => mainThreadId;

        public static bool IsMainThread => mainThreadId == -1 ? UnityEngine.Engine.IsMainThread || !HasEngine : Thread.CurrentThread.ManagedThreadId == mainThreadId;

        // The engine has run frames (a player or a test drives it).
        static bool HasEngine => UnityEngine.Time.frameCount > 0;

        public static bool HasMainThread => mainThreadId != -1;

        public static SynchronizationContext UnitySynchronizationContext => unitySynchronizationContext;

        /// <summary>True once the engine's frame loop drives the timings.</summary>
        public static bool IsInjectedUniTaskPlayerLoop() => isInjected;

        /// <summary>Frames begun by the engine's loop (counted at Initialization).</summary>
        public static long FrameCount => Interlocked.Read(ref frameCount);

        /// <summary>Called once on the engine's main thread before its first frame: marks that thread as the main thread.</summary>
        public static void Initialize()
        {
            mainThreadId = Thread.CurrentThread.ManagedThreadId;
            unitySynchronizationContext = UnityEngine.Engine.MainThreadContext;
            isInjected = true;
            lock (fallbackGate)
            {
                fallbackTimer?.Dispose();
                fallbackTimer = null;
            }
        }

        /// <summary>Called by the engine's frame loop at each timing of each frame, on the main thread.</summary>
        public static void RunTiming(PlayerLoopTiming timing)
        {
            lock (runGate) RunTimingCore(timing);
        }

        static void RunTimingCore(PlayerLoopTiming timing)
        {
            if (timing == PlayerLoopTiming.Initialization) Interlocked.Increment(ref frameCount);
            var index = (int)timing;

            var queue = actionQueues[index];
            var count = queue.Count;
            for (var i = 0; i < count && queue.TryDequeue(out var action); i++)
            {
                Invoke(action);
            }

            var list = loopItems[index];
            var pending = pendingLoopItems[index];
            while (pending.TryDequeue(out var item)) list.Add(item);
            if (list.Count == 0) return;

            var write = 0;
            for (var read = 0; read < list.Count; read++)
            {
                var item = list[read];
                bool keep;
                try
                {
                    keep = item();
                }
                catch (Exception ex)
                {
                    UniTaskScheduler.PublishUnobservedTaskException(ex);
                    keep = false;
                }
                if (keep) list[write++] = item;
            }
            list.RemoveRange(write, list.Count - write);
        }

        /// <summary>Runs the action once, the next time the loop reaches the timing.</summary>
        public static void AddContinuation(PlayerLoopTiming timing, Action continuation)
        {
            actionQueues[(int)timing].Enqueue(continuation);
            EnsureFallback();
        }

        /// <summary>Calls moveNext at the timing every frame until it returns false.</summary>
        public static void AddAction(PlayerLoopTiming timing, Func<bool> moveNext)
        {
            pendingLoopItems[(int)timing].Enqueue(moveNext);
            EnsureFallback();
        }

        static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                UniTaskScheduler.PublishUnobservedTaskException(ex);
            }
        }

        // The engine's frame loop runs the timings through two hidden runner objects; without an engine
        // loop (no player running) a timer runs them, one "frame" every 16 ms.
        static void EnsureFallback()
        {
            if (Internal.PlayerLoopRunners.Exist) return;
            if (Internal.PlayerLoopRunners.Ensure()) return;
            if (isInjected || fallbackTimer != null) return;
            lock (fallbackGate)
            {
                if (isInjected || fallbackTimer != null) return;
                fallbackTimer = new Timer(_ => RunFallbackFrame(), null, 16, 16);
            }
        }

        static void RunFallbackFrame()
        {
            if (isInjected) return;
            // Once the engine runs frames, its runners take over (made on its main thread).
            if (UnityEngine.Time.frameCount > 0 && Internal.PlayerLoopRunners.Ensure()) return;
            if (Interlocked.Exchange(ref fallbackRunning, 1) == 1) return;
            try
            {
                lock (fallbackGate)
                {
                    for (var t = 0; t < TimingCount; t++) RunTiming((PlayerLoopTiming)t);
                }
            }
            finally
            {
                Interlocked.Exchange(ref fallbackRunning, 0);
            }
        }

        static ConcurrentQueue<T>[] CreateQueues<T>()
        {
            var result = new ConcurrentQueue<T>[TimingCount];
            for (var i = 0; i < result.Length; i++) result[i] = new ConcurrentQueue<T>();
            return result;
        }

        static List<Func<bool>>[] CreateLists()
        {
            var result = new List<Func<bool>>[TimingCount];
            for (var i = 0; i < result.Length; i++) result[i] = new List<Func<bool>>();
            return result;
        }
    }
}
