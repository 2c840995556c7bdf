/*
 * Base for networked point collections that follow a map locatable. An owner is assigned once
 * through SetOwner. SetupCollection waits for that owner, then registers this transform with the
 * update job scheduler for position and rotation matching against the owner's chaser container. On
 * despawn the object is detached and its owner cleared, and both jobs are withdrawn only if they
 * were registered.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using JobIt.Runtime.Impl.JobScheduler;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.Abstract
{
    [AbsLog]
    public abstract class
        LocatablePointCollection<T> : NetworkPointCollection<T> 
        where T : unmanaged, IEquatable<T>
    {
        /// <summary>
        /// Set after both Register calls. It guards the Withdraw calls, so despawning before setup
        /// finishes, or despawning twice, withdraws nothing.
        /// </summary>
        private bool _registered = false;

        protected UniversalMapLocatable Owner;

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // Lets not despawn in this, because it will
            // cause cascading despawns
            // A possible better option would be to check if
            // this despawn is controlled or not
            transform.parent = null;
            // Clearing the owner allows a later SetOwner call to succeed.
            Owner = null;
            
            if (!_registered)
            {
                return;
            }
            
            UpdateJobScheduler.Withdraw<MatchPositionJob, MatchPositionJobElement>(this);
            UpdateJobScheduler.Withdraw<MatchRotationJob, MatchRotationJobElement>(this);
            _registered = false;
        }

        public virtual void SetOwner(UniversalMapLocatable owner)
        {
            // One owner per object: a second call is logged and ignored until despawn clears
            // Owner.
            if (Owner != null)
            {
                Logger.Error(this, $"Attempted to set the owner of an already owned object!");
                return;
            }

            Owner = owner;
        }

        protected override async UniTask SetupCollection(CancellationToken token)
        {
            // Checked every Update until SetOwner has run.
            await UniTask.WaitUntil(() => Owner != null, PlayerLoopTiming.Update, token);

            // Skips registration when the owner is gone by the time the wait ends.
            if (token.IsCancellationRequested || Owner == null)
            {
                Logger.Debug(this, $"A LocatablePointCollection was killed before its owner was set!");
                return;
            }
            
            // Position element with this transform as the mover and the owner's chaser container
            // as the setter, using zero offset, a zero lerp factor and smoothing off.
            var matchPosition = new MatchPositionJobElement
            {
                lerpFactor = 0f,
                localOffset = false,
                mover = transform,
                offset = Vector3.zero,
                setter = Owner.ChaserContainer.transform,
                smoothing = false
            };

            // Rotation element with this transform as the child and the chaser container as the
            // parent, in local space, with no axis zeroed.
            var matchVelocity = new MatchRotationJobElement
            {
                axis = ZeroedAxis.None,
                child = transform,
                isLocal = true,
                parent = Owner.ChaserContainer.transform
            };
            
            // Both registrations are keyed by this object, the same key Withdraw uses on despawn.
            UpdateJobScheduler.Register<MatchPositionJob, MatchPositionJobElement>(this, matchPosition);
            UpdateJobScheduler.Register<MatchRotationJob, MatchRotationJobElement>(this, matchVelocity);

            _registered = true;
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<LocatablePointCollection<T>>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        [UsedImplicitly]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Refreshes a logger left over from an earlier play session so the next use fetches a
            // new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<LocatablePointCollection<T>>);
            }
        }
    }
}
