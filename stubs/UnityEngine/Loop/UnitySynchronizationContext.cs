// Stand-in for Unity's main-thread SynchronizationContext (engine internals): work posted from any thread runs on the frame loop's thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();
        int m_MainThreadId;
        internal readonly AutoResetEvent m_Posted = new AutoResetEvent(false);

        internal UnitySynchronizationContext(int mainThreadId)
        {
            m_MainThreadId = mainThreadId;
        }

        /// <summary>The frame loop's thread; -1 after Engine.Reset until a thread boots or ticks the engine again.</summary>
        internal int MainThreadId { get => m_MainThreadId; set => m_MainThreadId = value; }

        public override void Post(SendOrPostCallback d, object state)
        {
            m_Queue.Enqueue((d, state, null));
            m_Posted.Set();
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == m_MainThreadId)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim(false))
            {
                m_Queue.Enqueue((d, state, done));
                m_Posted.Set();
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal bool HasWork => !m_Queue.IsEmpty;

        /// <summary>Drops what was posted and not run (Engine.Reset: work of the player before does not run in the next one).</summary>
        internal void Clear()
        {
            while (m_Queue.TryDequeue(out var item)) item.Item3?.Set();
        }

        /// <summary>Runs what was posted so far (not what those callbacks post again: that runs in the next pass).</summary>
        internal void Exec()
        {
            int n = m_Queue.Count;
            while (n-- > 0 && m_Queue.TryDequeue(out var item))
            {
                try { item.Item1(item.Item2); }
                catch (Exception e) { Debug.LogException(e); }
                finally { item.Item3?.Set(); }
            }
        }
    }
}
