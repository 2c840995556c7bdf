/*
 * Base component that calls the overridable MethodToInvoke from whichever Unity lifecycle
 * callbacks are selected in _invokeIn; by default that is Start only.
 */
using System;
using UnityEngine;

namespace UtilityBox
{
    public class MethodInvocationBase : MonoBehaviour
    {
        [SerializeField] private InvokeIn _invokeIn = InvokeIn.Start;

        /// <summary>
        /// Each value is a separate bit, so several can be picked at once; for example, 5 is Awake
        /// plus Start and calls the method in both.
        /// </summary>
        [Flags]
        protected enum InvokeIn {Awake=1, OnEnable=2, Start=4, Update=8, OnDisable=16}

        protected virtual void Awake()
        {
            if (_invokeIn.Has(InvokeIn.Awake))
            {
                MethodToInvoke();
            }
        }
        protected virtual void OnEnable()
        {
            if (_invokeIn.Has(InvokeIn.OnEnable))
            {
                MethodToInvoke();
            }
        }
        protected virtual void Start()
        {
            if (_invokeIn.Has(InvokeIn.Start))
            {
                MethodToInvoke();
            }
        }
        protected virtual void Update()
        {
            if (_invokeIn.Has(InvokeIn.Update))
            {
                MethodToInvoke();
            }
        }
        protected virtual void OnDisable()
        {
            if (_invokeIn.Has(InvokeIn.OnDisable))
            {
                MethodToInvoke();
            }
        }
        /// <summary>
        /// Empty here; subclasses override it, and any subclass that overrides a lifecycle method
        /// must call base to keep this dispatch.
        /// </summary>
        protected virtual void MethodToInvoke()
        {
            
        }
    }
}
