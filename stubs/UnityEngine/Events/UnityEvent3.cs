// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0, T1, T2> (core module): listeners added at run time, called in order by Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
            }
        }
    }
}
