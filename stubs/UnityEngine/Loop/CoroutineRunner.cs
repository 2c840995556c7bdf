// Stand-in for Unity's coroutine scheduler (engine internals): steps coroutines by what they yield (null, WaitForSeconds, end of frame, nested enumerators, other coroutines, async operations).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineRunner
    {
        internal enum WaitKind { None, NextFrame, Seconds, EndOfFrame, FixedUpdate, Custom, Coroutine, AsyncOperation }

        static readonly List<Coroutine> s_Active = new List<Coroutine>();

        internal static void Start(Coroutine c)
        {
            c.m_Stack.Push(c.m_Root);
            s_Active.Add(c);
            Step(c);
        }

        internal static void Remove(Coroutine c) => s_Active.Remove(c);

        internal static void Reset() => s_Active.Clear();

        static void Finish(Coroutine c) => c.Stop();

        static void Step(Coroutine c)
        {
            c.m_Wait = WaitKind.None;
            c.m_WaitOn = null;
            while (!c.m_Done)
            {
                // Only a destroyed or missing owner ends the coroutine here; Unity also stops a
                // behaviour's coroutines when its GameObject is deactivated.
                if (c.m_Owner == null || c.m_Owner.m_Destroyed) { Finish(c); return; }
                if (c.m_Stack.Count == 0) { Finish(c); return; }
                var top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, c.m_Owner);
                    Finish(c);
                    return;
                }
                if (c.m_Done) return;
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (top is CustomYieldInstruction) { }
                    continue;
                }
                if (top is CustomYieldInstruction)
                {
                    // still waiting: check again next frame
                    c.m_Wait = WaitKind.NextFrame;
                    c.m_WaitFrame = Time.frameCount;
                    return;
                }
                object cur = top.Current;
                switch (cur)
                {
                    case null:
                        c.m_Wait = WaitKind.NextFrame;
                        c.m_WaitFrame = Time.frameCount;
                        return;
                    case WaitForSeconds ws:
                        c.m_Wait = WaitKind.Seconds;
                        c.m_WaitFrame = Time.frameCount;
                        c.m_WaitUntil = Time.timeAsDouble + ws.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_Wait = WaitKind.EndOfFrame;
                        return;
                    case WaitForFixedUpdate _:
                        c.m_Wait = WaitKind.FixedUpdate;
                        return;
                    case Coroutine other:
                        if (other.m_Done) continue;
                        c.m_Wait = WaitKind.Coroutine;
                        c.m_WaitOn = other;
                        return;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        c.m_Wait = WaitKind.AsyncOperation;
                        c.m_WaitOn = op;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        c.m_Stack.Push(custom);
                        c.m_Wait = WaitKind.NextFrame;
                        c.m_WaitFrame = Time.frameCount;
                        return;
                    case IEnumerator nested:
                        c.m_Stack.Push(nested);
                        continue;
                    default:
                        c.m_Wait = WaitKind.NextFrame;
                        c.m_WaitFrame = Time.frameCount;
                        return;
                }
            }
        }

        static bool Ready(Coroutine c)
        {
            switch (c.m_Wait)
            {
                case WaitKind.NextFrame: return Time.frameCount > c.m_WaitFrame;
                case WaitKind.Seconds: return Time.frameCount > c.m_WaitFrame && Time.timeAsDouble >= c.m_WaitUntil;
                case WaitKind.Coroutine: return ((Coroutine)c.m_WaitOn).m_Done;
                case WaitKind.AsyncOperation: return ((AsyncOperation)c.m_WaitOn).isDone;
                default: return false;
            }
        }

        /// <summary>Resumes the coroutines whose wait (next frame, seconds, other coroutine, async operation) is over; runs after Update.</summary>
        internal static void ResumeAfterUpdate()
        {
            foreach (var c in s_Active.ToArray())
                if (!c.m_Done && Ready(c)) Step(c);
        }

        internal static void ResumeKind(WaitKind kind)
        {
            foreach (var c in s_Active.ToArray())
                if (!c.m_Done && c.m_Wait == kind) Step(c);
        }
    }
}
