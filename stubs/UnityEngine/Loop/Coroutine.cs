// Stand-in for Unity's UnityEngine.Coroutine (core module): a running coroutine of a MonoBehaviour (a stack of nested enumerators).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;

        internal CoroutineRunner.WaitKind m_Wait;
        internal int m_WaitFrame;
        internal double m_WaitUntil;
        internal object m_WaitOn;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            m_Owner = owner;
            m_Root = root;
            m_MethodName = methodName;
        }

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Stack.Clear();
            m_Owner?.m_Coroutines.Remove(this);
            CoroutineRunner.Remove(this);
        }
    }
}
