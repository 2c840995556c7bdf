/*
 * Decides whether an object's renderers are shown, based on whether its mesh parent is inside the
 * map bounds, by pairing a scheduled bounds-check job with a public visibility switch. OnEnable
 * starts InitChecker, which finds the mesh parent, waits one PostLateUpdate frame, collects
 * renderers, hides the object and registers an InBoundsCheckJobElement with the update job
 * scheduler. SetOwnerVisibility is the single place that flips IsOutsideMap, raises the
 * event-handler and UnityEvent callbacks and toggles renderers. OnDisable cancels any pending
 * init, then ResetChecker withdraws the job, shows the object again and clears listeners and
 * cached references for the next enable.
 */
using System.Threading;
using _Absorber.Core;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Jobs.UpdateJobs.Interfaces;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Maps.Utility
{
    /// <summary>
    /// Should be the last execution order for this actor if not checks may be innacurate
    /// </summary>
    [DefaultExecutionOrder(9999)]
    public class MapLocatableBoundsChecker : SerializedMonoBehaviour, IKillableComponent, IBoundsChecker
    {
        /// <summary>
        /// Assigned in the inspector, this marks the renderer references as static; left empty, it
        /// is looked up at enable time from a parent UniversalMapLocatable's RenderContainer.
        /// </summary>
        [SerializeField] private GameObject meshParent;
        [FormerlySerializedAs("_locatableMeshes")] [SerializeField] private Renderer[] locatableMeshes;
        /// <summary>
        /// When set, Awake skips collecting renderers and ResetChecker discards them on disable, so
        /// they are gathered again on every enable.
        /// </summary>
        [SerializeField] private bool forceMeshRechecking;
        //If bounds checker is added at runtime, do not treat the game object as static
        private bool _staticMeshReferences;
        
        private AbsorberEventHandler _eventHandler;
        private InBoundsCheckJobElement _jobData;
        
        public UnityEvent onSetActive = new UnityEvent();
        public UnityEvent onSetInactive = new UnityEvent();
        public bool IsOutsideMap { get; private set; }
        public bool disableWhenOutOfMap = true;
        [SerializeField] private bool useEventHandler = true;
        private bool _isRegistered;
        private CancellationTokenSource _enableCts;

        private void Awake()
        {
            if (meshParent == null)
            {
                return;
            }

            _staticMeshReferences = true;
            
            // Renderers are collected here only when a mesh parent is assigned, none were assigned
            // in the inspector and rechecking is off; passing true includes inactive children.
            if (locatableMeshes != null && locatableMeshes.Length != 0 || forceMeshRechecking)
            {
                return;
            }
            locatableMeshes = meshParent.GetComponentsInChildren<Renderer>(true);
        }

        private void OnEnable()
        {
            // Linked to destroyCancellationToken so that either OnDisable or destruction cancels
            // an InitChecker that is still waiting.
            _enableCts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            InitChecker(_enableCts.Token).Forget();
        }
        
        private async UniTaskVoid InitChecker(CancellationToken token)
        {
            if (meshParent == null)
            {
                //If mesh parent has not been set on Awake, could be normally spawned Object Pooled object — attempt to find universal map locatable
                var locatable = GetComponentInParent<UniversalMapLocatable>();
                meshParent = locatable != null ? locatable.RenderContainer : null;
                if (meshParent == null)
                {
                    return;
                }
            }
            
            //Should wait one frame if this is a prefab being initialized
            //Large amount of these being initialized at a single transform position does cause visual jitter
            await UniTask.Yield(PlayerLoopTiming.PostLateUpdate, token);
    
            // If the object was disabled or destroyed during the one-frame wait, stop before
            // anything is registered.
            if (token.IsCancellationRequested)
            {
                return;
            }

            if (useEventHandler)
            {
                _eventHandler = GetComponentInParent<AbsorberEventHandler>();
            }
            if (locatableMeshes == null || locatableMeshes.Length == 0)
            {
                locatableMeshes = meshParent.GetComponentsInChildren<Renderer>(true);
            }
            
            // Forcing false lets the guard in SetOwnerVisibility pass, so the object starts hidden
            // with OnOutsideMap and onSetInactive raised, and the job element starts with
            // isInMapBounds false.
            IsOutsideMap = false;

            SetOwnerVisibility(false);
            
            _jobData = new InBoundsCheckJobElement
            {
                backing = meshParent.transform,
                isInMapBounds = !IsOutsideMap,
            };
            JobScheduler.UpdateJobScheduler.Register<InBoundsCheckJob, InBoundsCheckJobElement>(this, _jobData);
            // Withdraw in ResetChecker runs only when this is true, so disabling before the wait
            // completes does not withdraw a job that was never registered.
            _isRegistered = true;
        }

        private void OnDisable()
        {
            // Cancelling before the reset keeps a still-waiting InitChecker from registering after
            // the checker has been withdrawn.
            _enableCts?.Cancel();
            _enableCts?.Dispose();
            _enableCts = null;
            ResetChecker();
        }
        
        private void ResetChecker()
        {
            if (_isRegistered)
            {
                JobScheduler.UpdateJobScheduler.Withdraw<InBoundsCheckJob, InBoundsCheckJobElement>(this);
            }
            _isRegistered = false;
            // Forcing true lets SetOwnerVisibility(true) pass its guard, so renderers are
            // re-enabled and the inside events fire before the listeners are removed below.
            IsOutsideMap = true;
            SetOwnerVisibility(true);
            onSetActive.RemoveAllListeners();
            onSetInactive.RemoveAllListeners();
            _eventHandler = null;
            
            // With rechecking on, the renderer list is dropped; meshParent is kept only when it
            // came from the inspector, otherwise it is cleared so the next InitChecker searches
            // the parents again.
            if (!forceMeshRechecking)
            {
                return;
            }
            
            locatableMeshes = null;
            
            if (_staticMeshReferences)
            {
                return;
            }
            
            meshParent = null;
        }

        public void SetOwnerVisibility(bool active)
        {
            // Calling with the state already matching is a no-op: for example active true while
            // IsOutsideMap is already false returns without raising events.
            if (IsOutsideMap == !active)
            {
                return;
            }
            
            IsOutsideMap = !active;

            if (_eventHandler != null)
            {
                _eventHandler.InvokeEvent(active ? EventType.OnInsideMap : EventType.OnOutsideMap);
            }

            (active ? onSetActive : onSetInactive)?.Invoke();

            // Events are raised whatever this flag says; only the renderer toggling depends on it.
            if (!disableWhenOutOfMap || locatableMeshes == null)
            {
                return;
            }
            
            foreach (var mesh in locatableMeshes)
            {
                // Renderers destroyed since collection compare equal to null and are skipped.
                if (mesh != null)
                {
                    mesh.enabled = active;
                }
            }
        }
    }
}
