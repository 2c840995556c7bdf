/*
 * Tracks whether a map locatable has left the map by passing its render container's transform to a
 * bounds-check job wrapper, and shows or hides the owner by raising Enable or Disable on the
 * owner's event handler. InitAsync stores the owner and its event handler, then waits, tied to the
 * owner's kill token, until the owner reports it is fully built. Only then does setup hide the
 * owner and create the job. Killing the component disposes the job and marks the object as outside
 * the map.
 */
using System;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.UpdateJobs.Interfaces;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Maps.Utility
{
    [AbsLog]
    public class FactoryBoundsChecker : MonoBehaviour, IBoundsChecker, IKillableComponent
    {
        private UniversalMapLocatable _owner;
        private AbsorberEventHandler _eventHandler;
        /// <summary>
        /// Created only when setup succeeds, so it stays null if the owner or its render model is
        /// missing, and KillableDestroy allows for that.
        /// </summary>
        private InBoundsCheckJobWrapper _jobData;

        public bool IsOutsideMap { get; private set; }

        void IKillableComponent.KillableDestroy()
        {
            // Dispose and then null, so a second kill call leaves the job wrapper alone.
            _jobData?.Dispose();
            _jobData = null;
            IsOutsideMap = true;
        }

        public async UniTaskVoid InitAsync(UniversalMapLocatable owner)
        {
            _owner = owner;
            var token = owner.OnKillCancellationToken;

            _eventHandler = _owner.EventHandler;

            // Polls once per frame at PostLateUpdate. Cancellation comes back as a flag instead of
            // an exception, so the token check below is how a kill during the wait ends the
            // method.
            await UniTask.WaitUntil(() => _owner.IsFullyBuilt, PlayerLoopTiming.PostLateUpdate, token)
                .SuppressCancellationThrow();;

            if (token.IsCancellationRequested)
            {
                return;
            }

            SetupBoundsChecker();
        }

        private void SetupBoundsChecker()
        {
            if (_owner == null || _owner.RenderModel == null)
            {
                Logger.ZLogError(
                    $"Could not find a valid AbsorberModel on map locatable {_owner}");
                return;
            }

            IsOutsideMap = false;
            // The owner starts hidden: Disable is raised before the job wrapper is created.
            SetOwnerVisibility(false);

            var element = new InBoundsCheckJobElement
            {
                backing = _owner.RenderContainer.transform,
                isInMapBounds = IsOutsideMap,
            };

            _jobData = new InBoundsCheckJobWrapper(this, element);
        }

        public void SetOwnerVisibility(bool active)
        {
            if (_eventHandler == null)
            {
                return;
            }
            
            // No payload is sent; the event type alone carries the on or off state.
            _eventHandler.InvokeEvent(active ? EventType.Enable : EventType.Disable, null);
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<FactoryBoundsChecker>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        [UsedImplicitly]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration when play starts. If statics kept a logger built in
            // an earlier run, a new Lazy makes the next use fetch a fresh one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<FactoryBoundsChecker>);
            }
        }
    }
}
