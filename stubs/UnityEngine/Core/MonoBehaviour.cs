// Stand-in for Unity's UnityEngine.MonoBehaviour (core module): script base with messages called by name, coroutines and Invoke, driven by UnityEngine.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_StartQueued;
        internal bool m_OnEnableCalled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        CancellationTokenSource m_DestroyCts;

        public bool useGUILayout { get; set; } = true;

        public bool runInEditMode { get; set; }

        /// <summary>
        /// Reading this after the behaviour is destroyed gives a token that is already cancelled in
        /// this stub, unlike Unity, which throws a MissingReferenceException when the token was
        /// never requested before destruction.
        /// </summary>
        public CancellationToken destroyCancellationToken
        {
            get
            {
                if (m_DestroyCts == null)
                {
                    m_DestroyCts = new CancellationTokenSource();
                    if (m_Destroyed) m_DestroyCts.Cancel();
                }
                return m_DestroyCts.Token;
            }
        }

        internal void CancelDestroyToken()
        {
            try { m_DestroyCts?.Cancel(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, null);
            m_Coroutines.Add(c);
            CoroutineRunner.Start(c);
            return c;
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.InvokeForEnumerator(this, methodName, value);
            if (routine == null)
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var c = StartCoroutine(routine);
            if (c != null) c.m_MethodName = methodName;
            return c;
        }

        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        public void StopCoroutine(IEnumerator routine)
        {
            if (routine == null) return;
            foreach (var c in m_Coroutines.ToArray())
                if (c.m_Root == routine) c.Stop();
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.Stop();
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in m_Coroutines.ToArray())
                if (c.m_MethodName == methodName) c.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var c in m_Coroutines.ToArray()) c.Stop();
        }

        // ---- invoke ----

        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0.0f)
                throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            Invoker.Add(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() => Invoker.Cancel(this, null);

        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);

        public bool IsInvoking() => Invoker.IsInvoking(this, null);

        public bool IsInvoking(string methodName) => Invoker.IsInvoking(this, methodName);
    }
}
