// Stand-in for Unity's MonoBehaviour.Invoke scheduler (engine internals): calls methods by name after a delay, once or repeating, on the frame loop.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    internal static class Invoker
    {
        sealed class Entry
        {
            public MonoBehaviour Target;
            public string Method;
            public double Due;
            public float Repeat;
            public bool Cancelled;
        }

        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour target, string method, float delay, float repeat)
        {
            if (Messages.Find(target.GetType(), method) == null)
            {
                Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{method} couldn't be called.");
                return;
            }
            s_Entries.Add(new Entry { Target = target, Method = method, Due = Time.timeAsDouble + System.Math.Max(0f, delay), Repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour target, string method)
        {
            foreach (var e in s_Entries)
                if (e.Target == (object)target && (method == null || e.Method == method)) e.Cancelled = true;
            s_Entries.RemoveAll(e => e.Cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
            => s_Entries.Any(e => !e.Cancelled && e.Target == (object)target && (method == null || e.Method == method));

        internal static void Run()
        {
            double now = Time.timeAsDouble;
            foreach (var e in s_Entries.ToArray())
            {
                if (e.Cancelled || e.Due > now) continue;
                if (e.Target == null || e.Target.m_Destroyed) { e.Cancelled = true; continue; }
                if (e.Repeat > 0) e.Due += e.Repeat;
                else e.Cancelled = true;
                Messages.CallMaybeCoroutine(e.Target, e.Method);
            }
            s_Entries.RemoveAll(e => e.Cancelled);
        }

        internal static void Reset() => s_Entries.Clear();
    }
}
