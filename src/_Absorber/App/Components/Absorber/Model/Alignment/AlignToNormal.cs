/*
 * Keeps a map locatable's model aligned by registering an element with the shared update job
 * scheduler. The constructor subscribes to inside-map and outside-map events, fills the job
 * settings, and starts Init without awaiting it. Init waits until the render model exists and has
 * loaded, then registers the element and hooks the kill event. Two flags carry the state: _init
 * means the element was built and the owner is still alive, and _isRegistered means the scheduler
 * currently holds the element. Leaving the map withdraws the element, re-entering registers it
 * again through UpdateData, and a kill or Dispose withdraws it for good.
 */
using System;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.ObjectPool.Abstract;
using JetBrains.Annotations;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Absorber.Model.Alignment
{
    [UsedImplicitly]
    public class AlignToNormal : IDisposable
    {
        private readonly UniversalMapLocatable _owner;
        private readonly float _speedFactor;

        /// <summary>
        /// Fixed job setting, copied into the job data on construction and again on every
        /// UpdateData.
        /// </summary>
        private const float MaxRotation = 30;
        private const float DisableHeightAboveMap = 0.05f;
        /// <summary>
        /// Set only after Init completes; cleared by a kill or by Dispose so later map events
        /// cannot register again.
        /// </summary>
        private bool _init;
        AlignToNormalJobElement _jobElement;
        AlignToNormalJobData _jobData;
        private bool _isRegistered;
        /// <summary>
        /// Key for every Register, Withdraw and UpdateJobData call; all of them must use the same
        /// object so they address the same element.
        /// </summary>
        private readonly Component _jobOwner;

        public AlignToNormal(UniversalMapLocatable mapLocatable, float speed, Transform overrideTarget = null, Component jobOwner = null) {
            // Falls back to the locatable itself when no separate job owner is given.
            _jobOwner = jobOwner == null ? mapLocatable : jobOwner;
            _owner = mapLocatable;
            
            _owner.EventHandler.SubscribeToEvent(EventType.OnOutsideMap, OnOutsideMap);
            _owner.EventHandler.SubscribeToEvent(EventType.OnInsideMap, OnInsideMap);
            
            _speedFactor = speed;
            _jobData = new AlignToNormalJobData() {
                disableHeightAboveMap = DisableHeightAboveMap,
                maxRotation = MaxRotation,
                speedFactor = _speedFactor
            };
            // Fire-and-forget, so the constructor returns before the element is registered; until
            // then UpdateData and map events do nothing.
            Init(overrideTarget).Forget();
        }

        public async UniTaskVoid Init(Transform overrideTarget = null) {
            // The owner's kill token ends both waits; the cancellation exception is suppressed, so
            // the token is checked by hand after each wait.
            var token = _owner.OnKillCancellationToken;
            await UniTask.WaitUntil(() => _owner.RenderModel != null, cancellationToken: token).SuppressCancellationThrow();
            if (token.IsCancellationRequested) {
                return;
            }
            await UniTask.WaitUntil(() => _owner.RenderModel.IsLoaded, cancellationToken: token).SuppressCancellationThrow();
            if (token.IsCancellationRequested) {
                return;
            }
            
            // An explicit target wins; otherwise the LOD group's transform is rotated. The
            // target's current local rotation is stored as the offset, so alignment is applied
            // relative to how the model was posed at registration.
            var target = overrideTarget ?? _owner.RenderModel.LodGroup.transform;
            _jobElement = new AlignToNormalJobElement() {
                target = target,
                forward = _owner.RenderContainer.transform,
                staticData = _jobData,
                offsetRotation = target.localRotation
            };
            JobScheduler.UpdateJobScheduler.Register<AlignToNormalJob, AlignToNormalJobElement>(_jobOwner, _jobElement);

            // Hooked only after registration, so the kill handler always has a registered element
            // to withdraw.
            _owner.OnKill += MapLocatableOnOnKill;
            _isRegistered = true;
            _init = true;
        }

        private void OnInsideMap(AbsorberEventData eventData) {
            // Only local events toggle the job; events carried over the network are ignored.
            if (eventData.IsNetworkEvent) {
                return;
            }
            
            OnEnable();
        }

        private void OnOutsideMap(AbsorberEventData eventData) {
            if (eventData.IsNetworkEvent) {
                return;
            }
            
            OnDisable();
        }

        private void MapLocatableOnOnKill(IKillable owner) {
            // Cleared before the registration check so a later inside-map event cannot bring the
            // element back after a kill.
            _init = false;
            if (!_isRegistered) {
                return;
            }
            
            JobScheduler.UpdateJobScheduler.Withdraw<AlignToNormalJob, AlignToNormalJobElement>(_jobOwner);
            _isRegistered = false;
        }

        private void OnDisable() {
            // The flag is cleared even when nothing was withdrawn, so the next UpdateData takes
            // the Register path.
            if (_init && _isRegistered) {
                JobScheduler.UpdateJobScheduler.Withdraw<AlignToNormalJob, AlignToNormalJobElement>(_jobOwner);
            }
            _isRegistered = false;
        }

        private void OnEnable()  {
            if (!_init) {
                return;
            }

            UpdateData();
        }

        /// <summary>
        /// Rewrites the settings into the element, then either updates the existing registration or
        /// registers anew. For example, after leaving the map OnDisable has set _isRegistered
        /// false, so on re-entry this registers the element again.
        /// </summary>
        public void UpdateData() {
            if (!_init) {
                return;
            }
            
            _jobData.disableHeightAboveMap = DisableHeightAboveMap;
            _jobData.maxRotation = MaxRotation;
            _jobData.speedFactor = _speedFactor;
            _jobElement.staticData = _jobData;
            if (_isRegistered) {
                JobScheduler.UpdateJobScheduler.UpdateJobData<AlignToNormalJob, AlignToNormalJobElement>(_jobOwner, _jobElement);
            }
            else {
                JobScheduler.UpdateJobScheduler.Register<AlignToNormalJob, AlignToNormalJobElement>(_jobOwner, _jobElement);
                _isRegistered = true;
            }
        }

        /// <summary>
        /// Withdraws first, then clears _init so any later UpdateData call returns at once, then
        /// drops every subscription made in the constructor and in Init.
        /// </summary>
        public void Dispose() {
            OnDisable();
            _init = false;
            _owner.OnKill -= MapLocatableOnOnKill;
            _owner.EventHandler.UnsubscribeToEvent(EventType.OnOutsideMap, OnOutsideMap);
            _owner.EventHandler.UnsubscribeToEvent(EventType.OnInsideMap, OnInsideMap);
        }
    }
}
