/*
 * Replicates a transform's local rotation through a shared manager keyed by component, with
 * optional smoothing done by a scheduled dampening job. The owner publishes changes from
 * NetworkRotationSyncInvoker's per-frame loop, and incoming values go through UpdateJobData. That
 * method either snaps the transform or hands the target to the job. On spawn the server seeds the
 * manager with the current rotation, while clients read it from the manager. _targetRotation,
 * _jobData and _isRegistered must stay consistent with the scheduler registration that is made in
 * OnNetworkSpawn and removed in OnNetworkDespawn.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.PlayerLoop ;
using JobIt.Runtime;
using JobIt.Runtime.Impl;
using JobIt ;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using Sirenix.Serialization;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Core.Network;
using static UnityNetcodePerformanceTools.NetcodeTypes ;

namespace _Absorber.Infrastructure.Managers.Network.Utility
{
    [DefaultExecutionOrder(100)]
    [DisallowMultipleComponent]

    public class NetworkRotationSync : SerializedNetworkBehaviour
    {
        /// <summary>
        /// Tolerance in degrees below which a drift is treated as unchanged, which avoids
        /// republishing tiny differences every frame.
        /// </summary>
        const float RotAngleThreshold = .35f ;

        [SerializeField] bool useSmoothDampen ;
        /// <summary>
        /// Changing this reapplies the current target so the job picks up the new flag; nothing
        /// happens before spawn because UpdateJobData returns early.
        /// </summary>
        [OdinSerialize] public bool UseSmoothDampen { 
            get => useSmoothDampen ;
            set 
            {
                useSmoothDampen = value ;
                UpdateJobData(_targetRotation, true);
            }
         }

        [SerializeField] float smoothDampMultiplier = 1 ;
        [OdinSerialize] public float SmoothDampMultiplier { 
            get => smoothDampMultiplier ;
            set 
            {
                smoothDampMultiplier = value ;
                UpdateJobData(_targetRotation, true);
            }
         }

        Quaternion _targetRotation ;
        [OdinSerialize] public Quaternion TargetRotation {
            // The setter is empty, so this property only shows state in the inspector; outside a
            // spawned session it reports identity.
            get => IsSpawned ? _targetRotation : Quaternion.identity ;
            private set { }
        }

        bool _firstSmoothUpdate = true ;

        RotationDampenJobElement _jobData;
        bool _isRegistered ;

        [OdinSerialize] public Quaternion NetData 
        { 
            // Reads the replicated value straight from the manager, and only while spawned.
            get => IsSpawned ? NetworkRotationSyncManager.Instance[this] : default; 
            set { } 
        }


        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            

            // Only the server registers with the invoker here, because the object starts out
            // server-owned; clients register later through OnGainedOwnership.
            if (IsServer)
            {
                _targetRotation = transform.localRotation ;
                NetworkRotationSyncInvoker.Instance.Register(this);
                NetworkRotationSyncManager.Instance.Register(this, _targetRotation) ;
            }
            else
            {
                // Clients snap immediately to the replicated value, so no dampening runs from an
                // arbitrary starting pose.
                transform.localRotation = _targetRotation = NetworkRotationSyncManager.Instance[this] ;
            }
            // The job element keeps the transform and target; later changes must go through
            // UpdateJobData so the scheduler receives the copied struct again.
            _jobData = new RotationDampenJobElement
            {
                backing = transform,
                targetRotation = _targetRotation,
                doDampen = useSmoothDampen, 
                smoothTime = smoothDampMultiplier,
            };
            JobScheduler.UpdateJobScheduler.Register<RotationDampenJob, RotationDampenJobElement>(this, _jobData);
            _isRegistered = true ;
        }
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();

            NetworkRotationSyncInvoker.Instance.Withdraw(this);
            if (IsServer)
                NetworkRotationSyncManager.Instance.Deregister(this) ;
            JobScheduler.UpdateJobScheduler.Withdraw<RotationDampenJob, RotationDampenJobElement>(this);
            _isRegistered = false ;
            // Resetting this flag makes the first smooth update after a respawn snap instead of
            // dampening from a stale pose.
            _firstSmoothUpdate = true ;
            _targetRotation = Quaternion.identity ;
        }
        public override void OnGainedOwnership()
        {
            base.OnGainedOwnership();
            transform.localRotation = _targetRotation ;
            NetworkRotationSyncInvoker.Instance.Register(this);
        }
        public override void OnLostOwnership()
        {
            // The current pose becomes the target before leaving the invoker, so the new owner's
            // value and the local target agree.
            _targetRotation = transform.localRotation ;
            NetworkRotationSyncInvoker.Instance.Withdraw(this);
            base.OnLostOwnership();
        }
        
        /// <summary>
        /// Snaps immediately with no dampening; only the owner writes the value into the manager,
        /// while other peers only move locally.
        /// </summary>
        public void ForceSync(Quaternion newRot = default)
        {
            if (!IsSpawned)
                return ;
            transform.localRotation = _targetRotation = newRot ;
            if (IsOwner)
                NetworkRotationSyncManager.Instance[this] = newRot ;
            UpdateJobData(newRot, false);
        }
        
        
        public void UpdateRotation(Quaternion newRot)
        {
            if (!IsOwner)
                return ;
            UpdateJobData(newRot);
        }
        /// <summary>
        /// Publishing happens only when the pose has drifted past the threshold from either the
        /// local target or the replicated value. For example, 0.2° and 0.3° off publishes nothing,
        /// while 0.5° off either one writes the current pose to both.
        /// </summary>
        public void SyncRotation()
        {
            if (!IsOwner)
                return ;
            if (
                (Quaternion.Angle(transform.localRotation, _targetRotation) <= RotAngleThreshold) &&
                (Quaternion.Angle(transform.localRotation, NetworkRotationSyncManager.Instance[this]) <= RotAngleThreshold) 
                )
                return ;

            Quaternion newVal = transform.localRotation ;
            NetworkRotationSyncManager.Instance[this] = newVal ;
            _targetRotation = newVal ;
        }
        public void OnRotationChanged(QuaternionNetcodeEulerByte4 newValue, bool smooth = true)
        {
            UpdateJobData(newValue, smooth);
        }
        void UpdateJobData(Quaternion newRot, bool smooth = true)
        {
            if (!IsSpawned)
                return ;
            _targetRotation = newRot ;
            // The first smooth update snaps once and clears the flag; non-smooth updates always
            // snap and leave the flag set.
            if (_firstSmoothUpdate || !smooth)
            {
                transform.localRotation = newRot ;
                if (smooth)
                    _firstSmoothUpdate = false ;
            }
            
            
            // Before the spawn-time registration, only the transform and target are updated and
            // the job is left untouched.
            if (!_isRegistered)
                return ;
            _jobData.targetRotation = newRot ;
            // Dampening runs only when it is enabled and the caller asked for smoothing, so forced
            // syncs always jump.
            _jobData.doDampen = useSmoothDampen & smooth ;
            _jobData.smoothTime = smoothDampMultiplier ;
            JobScheduler.UpdateJobScheduler.UpdateJobData<RotationDampenJob, RotationDampenJobElement>(this, _jobData) ;
        }
    }

    public class NetworkRotationSyncInvoker : MonoBehaviourSingleton<NetworkRotationSyncInvoker>
    {
        /// <summary>
        /// A HashSet is used so that registering twice, from spawn and from gaining ownership,
        /// yields a single entry.
        /// </summary>
        HashSet<NetworkRotationSync> _targets = new() ;
        public void Register(NetworkRotationSync instance)
        {
            _targets.Add(instance);
        }
        public void Withdraw(NetworkRotationSync instance)
        {
            _targets.Remove(instance);
        }
        /// <summary>
        /// Every registered target is polled each frame; SyncRotation itself ignores any target
        /// that is not the owner.
        /// </summary>
        public void Update()
        {
            foreach (var target in _targets)
                target.SyncRotation();
        }
    }
}
