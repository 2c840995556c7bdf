// Stand-in for Unity's UnityEngine.Events.UnityEventBase (core module): the listener list of a UnityEvent: runtime listeners, and the
// persistent calls a scene or prefab holds (a method of an object, with no argument, a string or bool argument or the event's own arguments),
// which Instantiate copies.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> m_Listeners = new List<Delegate>();

        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        [Serializable]
        class PersistentCall
        {
            [SerializeField] public Object m_Target;
            [SerializeField] public string m_MethodName;
            [SerializeField] public string m_StringArgument;
            [SerializeField] public PersistentListenerMode m_Mode;
            [SerializeField] public bool m_BoolArgument;
        }

        internal void AddPersistentCall(Object target, string methodName, string stringArgument, PersistentListenerMode mode = PersistentListenerMode.Void, bool boolArgument = false)
            => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_StringArgument = stringArgument, m_Mode = mode, m_BoolArgument = boolArgument });

        /// <summary>Calls the persistent calls (Unity calls them before the runtime listeners); an event-defined call gets the event's arguments.</summary>
        protected void InvokePersistentCalls(Type[] eventTypes = null, object[] eventArguments = null)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.m_Target == null) continue;
                var withArgument = call.m_StringArgument != null;
                var eventDefined = call.m_Mode == PersistentListenerMode.EventDefined;
                var withBool = call.m_Mode == PersistentListenerMode.Bool;
                var method = GetValidMethodInfo(call.m_Target, call.m_MethodName, eventDefined ? eventTypes ?? Type.EmptyTypes
                    : withBool ? new[] { typeof(bool) } : withArgument ? new[] { typeof(string) } : Type.EmptyTypes);
                method?.Invoke(call.m_Target, eventDefined ? eventArguments : withBool ? new object[] { call.m_BoolArgument } : withArgument ? new object[] { call.m_StringArgument } : null);
            }
        }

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

        public int GetPersistentEventCount() => m_PersistentCalls.Count;

        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].m_Target;

        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].m_MethodName;

        /// <summary>
        /// Ignores both arguments and stores nothing, unlike Unity, where the stored state (Off,
        /// EditorAndRuntime or RuntimeOnly) decides whether that persistent call runs.
        /// </summary>
        public void SetPersistentListenerState(int index, UnityEventCallState state) { }

        /// <summary>
        /// Always RuntimeOnly here, unlike Unity, which returns the state stored for that call.
        /// </summary>
        public UnityEventCallState GetPersistentListenerState(int index) => UnityEventCallState.RuntimeOnly;

        public static MethodInfo GetValidMethodInfo(object obj, string functionName, Type[] argumentTypes)
            => obj?.GetType().GetMethod(functionName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, argumentTypes, null);

        public static MethodInfo GetValidMethodInfo(Type objectType, string functionName, Type[] argumentTypes)
            => objectType?.GetMethod(functionName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, argumentTypes, null);

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }
}
