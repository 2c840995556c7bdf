// Stand-in for Unity's UnityEngine.Events.UnityEventBase (core module): the listener list of a UnityEvent; runtime listeners only (no persistent calls).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d)
        {
            if (d != null) m_Listeners.Add(d);
        }

        protected void RemoveDelegate(Delegate d)
        {
            if (d == null) return;
            int i = m_Listeners.FindLastIndex(x => x.Equals(d));
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        protected Delegate[] Snapshot() => m_Listeners.ToArray();

        internal int ListenerCount => m_Listeners.Count;

        public void RemoveAllListeners() => m_Listeners.Clear();

        public int GetPersistentEventCount() => 0;

        public Object GetPersistentTarget(int index) => null;

        public string GetPersistentMethodName(int index) => null;

        public void SetPersistentListenerState(int index, UnityEventCallState state) { }

        public UnityEventCallState GetPersistentListenerState(int index) => UnityEventCallState.RuntimeOnly;

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
            => obj?.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, argumentTypes, null);

        public static MethodInfo GetValidMethodInfo(Type objectType, string functionName, Type[] argumentTypes)
            => objectType?.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, argumentTypes, null);

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }
}
