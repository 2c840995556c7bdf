// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0, T1, T2, T3> (core module): listeners added at run time, called in order by Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
            }
        }
    }
}
