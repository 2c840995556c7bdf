// Stand-in for Unity's script messaging (engine internals): finds and calls MonoBehaviour messages (Awake, Update, ...) by name via reflection.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> s_Cache = new ConcurrentDictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            return s_Cache.GetOrAdd((type, name), key =>
            {
                for (var t = key.Item1; t != null && t != typeof(object); t = t.BaseType)
                {
                    if (t.Assembly == typeof(Messages).Assembly && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object) || t == typeof(ScriptableObject)))
                        break;
                    MethodInfo best = null;
                    foreach (var m in t.GetMethods(Flags))
                    {
                        if (m.Name != key.Item2 || m.IsGenericMethodDefinition) continue;
                        int n = m.GetParameters().Length;
                        if (n > 1) continue;
                        if (best == null || n < best.GetParameters().Length) best = m;
                    }
                    if (best != null) return best;
                }
                return null;
            });
        }

        internal static bool Has(object target, string name) => target != null && Find(target.GetType(), name) != null;

        static object[] Args(MethodInfo m, object value)
        {
            var ps = m.GetParameters();
            if (ps.Length == 0) return Array.Empty<object>();
            if (value == null && ps[0].ParameterType.IsValueType) value = Activator.CreateInstance(ps[0].ParameterType);
            return new[] { value };
        }

        /// <summary>Calls the message if the target declares it; logs an exception the way Unity does. Returns the method's result.</summary>
        internal static object Call(object target, string name, object value = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            return Invoke(m, target, value);
        }

        internal static object Invoke(MethodInfo m, object target, object value)
        {
            // A message runs under the main-thread context, as in Unity, also when a thread under another context (a test's) set the
            // object active: an async void message then resumes in a frame.
            var outer = System.Threading.SynchronizationContext.Current;
            var context = Engine.EnsureMainThread();
            bool foreign = outer != context;
            if (foreign) System.Threading.SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                return m.Invoke(target, Args(m, value));
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target as Object);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, target as Object);
                return null;
            }
            finally
            {
                if (foreign) System.Threading.SynchronizationContext.SetSynchronizationContext(outer);
            }
        }

        /// <summary>Calls a message; if it returns an IEnumerator (e.g. IEnumerator Start), runs it as a coroutine.</summary>
        internal static bool CallMaybeCoroutine(MonoBehaviour mb, string name, object value = null)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return false;
            var result = Invoke(m, mb, value);
            if (result is IEnumerator routine && IsLive(mb))
                mb.StartCoroutine(routine);
            return true;
        }

        internal static bool Send(MonoBehaviour mb, string name, object value) => CallMaybeCoroutine(mb, name, value);

        internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return null;
            return Invoke(m, mb, value) as IEnumerator;
        }

        static bool IsLive(MonoBehaviour mb) => !mb.m_Destroyed && mb.gameObject != null && mb.gameObject.activeInHierarchy;
    }
}
