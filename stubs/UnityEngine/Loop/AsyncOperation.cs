// Stand-in for Unity's UnityEngine.AsyncOperation (core module): an operation finished by the frame loop; coroutines can yield it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        static readonly List<(AsyncOperation op, Action work)> s_NextFrame = new List<(AsyncOperation, Action)>();

        bool m_IsDone;
        float m_Progress;
        Action<AsyncOperation> m_Completed;

        public AsyncOperation() { }

        public bool isDone => m_IsDone;

        public float progress => m_IsDone ? 1f : m_Progress;

        public int priority { get; set; }

        /// <summary>
        /// Only stored here; in Unity, false holds a scene load at progress 0.9 until it is set
        /// back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value?.Invoke(this);
                else m_Completed += value;
            }
            remove => m_Completed -= value;
        }

        internal void SetProgress(float p) => m_Progress = p;

        internal void Complete()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            m_Progress = 1f;
            var c = m_Completed;
            m_Completed = null;
            try { c?.Invoke(this); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static AsyncOperation Completed()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        /// <summary>Finishes the operation on the next frame after running work (on the main thread).</summary>
        internal static void CompleteNextFrame(AsyncOperation op, Action work) => s_NextFrame.Add((op, work));

        internal static void ResetPending() => s_NextFrame.Clear();

        internal static void ProcessPending()
        {
            if (s_NextFrame.Count == 0) return;
            var batch = s_NextFrame.ToArray();
            s_NextFrame.Clear();
            foreach (var (op, work) in batch)
            {
                try { work?.Invoke(); }
                catch (Exception e) { Debug.LogException(e); }
                op.Complete();
            }
        }
    }
}
