/*
 * Abstract base for application services. It takes its name, priority and configuration from a
 * configuration profile, reports initialization results through two events, and runs a main-thread
 * dispatcher for queued actions. InitializeProfile must run before InitializeSelf, because
 * InitializeSelf and the completion methods read the stored profile. The protected parameterized
 * constructor calls InitializeProfile; the parameterless one does not. Any thread can queue
 * actions with RunOnMainThread or the DebugLog helpers. A coroutine started through CalnoDex
 * executes them while the dispatcher flag is on, and the profile decides whether that flag is
 * raised during InitializeSelf and lowered once initialization completes or fails.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Utilities.CoroutineUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using UnityEngine;
using Exception = System.Exception;

namespace CalriNia.VeldeLin.Core.Services
{
    [DisableInPrefabAssets]
    public abstract class BaseVeldeLinService : IVeldeLinService
    {
        /// <summary>
        /// Filled from any thread by RunOnMainThread and drained only by the
        /// RunNextActionsOnMainThread coroutine; while the dispatcher is off, queued actions simply
        /// wait here.
        /// </summary>
        private readonly ConcurrentQueue<Action> _actionsToInvokeInMainThread = new ConcurrentQueue<Action>();
        private BaseCalnoDexServiceConfiguration _appServiceProfile;
        private bool _isActionInvocationInMainThreadActive = false;
        protected BaseVeldeLinService() { }
        /// <summary>
        /// Used by subclasses that have their profile at construction time. Subclasses using the
        /// parameterless constructor must call InitializeProfile themselves before InitializeSelf,
        /// since the profile field stays unset until then.
        /// </summary>
        protected BaseVeldeLinService(BaseCalnoDexServiceConfiguration configurationProfile,Type appServiceInterfaceType)
        {
            InitializeProfile(configurationProfile,appServiceInterfaceType);
        }

        /// <summary>
        /// Copies the profile's service settings into ServiceConfiguration and derives Name,
        /// Priority and the interface type from them. When the configured name is null or empty,
        /// Name falls back to the concrete subclass's type name.
        /// </summary>
        protected void InitializeProfile(BaseCalnoDexServiceConfiguration configurationProfile,Type appServiceInterfaceType)
        {
            _appServiceProfile = configurationProfile;
            ServiceConfiguration = new VeldeLinServiceConfiguration(configurationProfile.AppServiceConfiguration.AppServiceImplementationType,
                configurationProfile.AppServiceConfiguration.AppServiceName,
                configurationProfile.AppServiceConfiguration.InitializationPriority,
                configurationProfile,
                configurationProfile.StartMainThreadDispatcherDuringInitialization,
                configurationProfile.StopMainThreadDispatcherAfterInitialization);
            Name = ServiceConfiguration.AppServiceName;
            if (string.IsNullOrEmpty(Name))
            {
                Name = GetType().Name;
            }
            Priority = ServiceConfiguration.InitializationPriority;
            AppServiceInterfaceType = appServiceInterfaceType;
        }
        
        public virtual string Name { get; private set; }

        public virtual uint Priority { get; private set; }

        public virtual bool IsSelfInitialized { get; protected set; }

        public virtual bool IsInitialized { get; protected set; }
        
        public event EventHandler<bool> SelfInitializationResultEvent;
        public event EventHandler<bool> InitializationCompletedResultEvent;

        public VeldeLinServiceConfiguration ServiceConfiguration { get; protected set; }

        public Type AppServiceInterfaceType { get; private set; }

        /// <summary>
        /// The setter ignores repeated values, so at most one coroutine start is queued per
        /// off-to-on change. Turning the flag off starts nothing; the running coroutine sees the
        /// field false at its next outer-loop check and ends.
        /// </summary>
        private bool IsActionInvocationInMainThreadActive
        {
	        get => _isActionInvocationInMainThreadActive;
	        set
	        {
		        if(value == _isActionInvocationInMainThreadActive){ return; }
		        _isActionInvocationInMainThreadActive = value;
		        if (_isActionInvocationInMainThreadActive)
		        {
			        // Unity coroutines have to start on the main thread, so the start is itself
			        // queued to CalnoDex's main-thread queue.
			        CalnoDex.EnqueueActionToMainThreadQueue(()=>CalnoDex.RemoteStartCoroutine(RunNextActionsOnMainThread()));
		        }
	        }
        }

        protected virtual void Initialize()
        {
        }
        
        /// <summary>
        /// The dispatcher flag is raised before Initialize so that actions queued during Initialize
        /// can run while it works. Any exception is logged immediately, not through the queue, and
        /// reported through RaiseInitializationFailed.
        /// </summary>
        public virtual void InitializeSelf()
        {
	        
            try
            {
	            if (_appServiceProfile.StartMainThreadDispatcherDuringInitialization)
	            {
		            IsActionInvocationInMainThreadActive = true;
	            }

                Initialize();
            }
            catch (Exception e)
            {
	            Debug.LogException(e);
	            RaiseInitializationFailed();
	            return;
            }
	        // Runs only when Initialize did not throw.
	        RaiseSelfInitializationSuccessful();
        }

        /// <summary>
        /// Lifecycle hooks with empty defaults; derived services override only the ones they need.
        /// </summary>
        public virtual void Reset()
        {
        }

        public virtual void Enable()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void Disable()
        {
        }

        public virtual void Destroy()
        {
        }

        public virtual void OnApplicationQuit()
        {
        }

        public virtual void OnApplicationFocus(bool hasFocus)
        {
        }

        /// <summary>
        /// Raises SelfInitializationResultEvent only on the false-to-true change of
        /// IsSelfInitialized, so repeated calls fire it once.
        /// </summary>
        protected void RaiseSelfInitializationSuccessful()
        {
	        if (!IsSelfInitialized)
	        {
		        IsSelfInitialized = true;
		        SelfInitializationResultEvent?.Invoke(this,IsSelfInitialized);
	        }
        }


        /// <summary>
        /// Fires the self-initialization event first if it has not fired yet, then the completion
        /// event once, so listeners see the two in that order. The dispatcher is stopped afterwards
        /// only when the profile asks for it.
        /// </summary>
        public void OnInitializationCompletedSuccessfully()
        {
	        if (!IsSelfInitialized)
	        {
		        RaiseSelfInitializationSuccessful();
	        }
	        if (!IsInitialized)
	        {
		        IsInitialized = true;
		        InitializationCompletedResultEvent?.Invoke(this,IsInitialized);
	        }

	        if (_appServiceProfile.StopMainThreadDispatcherAfterInitialization)
	        {
		        IsActionInvocationInMainThreadActive = false;
	        }
        }
        /// <summary>
        /// Unlike the success path, both events fire on every call and carry the current flags.
        /// After a failed InitializeSelf, SelfInitializationResultEvent carries false unless an
        /// earlier call had already succeeded.
        /// </summary>
        protected void RaiseInitializationFailed()
        {
	        IsInitialized = false;
	        SelfInitializationResultEvent?.Invoke(this, IsSelfInitialized);
	        InitializationCompletedResultEvent?.Invoke(this,IsInitialized);
	        if (_appServiceProfile.StopMainThreadDispatcherAfterInitialization)
	        {
		        IsActionInvocationInMainThreadActive = false;
	        }
        }
        
        /// <summary>
        /// The outer loop runs as long as the dispatcher flag is on. The inner loop drains the
        /// queue without checking the flag, so actions already queued still run after the
        /// dispatcher is turned off.
        /// </summary>
        private IEnumerator RunNextActionsOnMainThread()
        {
	        while (_isActionInvocationInMainThreadActive)
	        {
		        while (_actionsToInvokeInMainThread.Count > 0)
		        {
			        // When FPSTimer.HasTimeForMaxFPSElapsed returns true, the coroutine waits for
			        // the end of the frame before the next action, which spreads a long queue over
			        // several frames.
			        if (FPSTimer.HasTimeForMaxFPSElapsed())
			        {
				        yield return new WaitForEndOfFrame();
			        }
			        if (_actionsToInvokeInMainThread.TryDequeue(out Action action))
			        {
				        // A throwing action is caught and its exception is queued as a log action,
				        // so one failure does not end the coroutine.
				        try
				        {
					        action.Invoke();
				        }
				        catch (Exception e)
				        {
					        DebugLogException(e);
				        }
			        }
		        }
		        // Yields once per outer pass even when the queue is empty, so the loop hands
		        // control back every frame.
		        yield return new WaitForEndOfFrame();
	        }
        }
        
        /// <summary>
        /// ConcurrentQueue makes this callable from any thread, and actions execute in the order
        /// they were queued.
        /// </summary>
        public void RunOnMainThread(Action action)
        {
	        _actionsToInvokeInMainThread.Enqueue(action);
        }

        /// <summary>
        /// The logging helpers put the Unity log call into the same queue, so messages appear in
        /// order with other queued actions and only while the dispatcher runs.
        /// </summary>
        public void DebugLog(string msg)
        {
	        RunOnMainThread(()=> Debug.Log(msg));
        }

        public void DebugLogException(Exception e)
        {
	        RunOnMainThread(()=> Debug.LogException(e));
        }
        
        public void DebugLogError(string msg)
        {
	        RunOnMainThread(()=> Debug.LogError(msg));
        }
        public void DebugLogWarning(string msg)
        {
	        RunOnMainThread(()=> Debug.LogWarning(msg));
        }
    }
}
