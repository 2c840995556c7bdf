/*
 * Drives this object toward a target transform through a smoothing job held by the update job
 * scheduler. OnEnable registers a SmoothDampenJobElement pairing this transform with moveTarget
 * (or itself when unset), the chase offset and a smoothing flag and lerp factor derived from
 * speedMult; OnDisable withdraws it. Changing DisableChasing rebuilds the element and pushes it
 * with UpdateJobData, and KillableAwake restores the inspector chase setting when the object is
 * reused.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Utility
{
    public class MapLocatableSmoothDampen : MonoBehaviour, IKillableComponent
    {
        /// <summary>
        /// True if this game object has gone below the ground level
        /// </summary>
        public bool IsBelowGround { get; set; }

        [SerializeField] public Transform moveTarget;
        [SerializeField] public Vector3 chaseOffset = Vector3.zero;
        [SerializeField] private Vector3 _unityVelocity;
        [SerializeField] [Range(0f, 100f)] private float speedMult = 1f;
        [SerializeField] private bool chasingDisabled;
        /// <summary>
        /// Inspector value of chasingDisabled captured in Awake, so runtime changes through
        /// DisableChasing do not carry over to the next reuse.
        /// </summary>
        private bool _initChaseStatus;
        [HideInInspector]
        public bool DisableChasing
        {
            get => chasingDisabled;
            set
            {
                SetChaseDisabled(value);
            }
        }

        private SmoothDampenJobElement _jobData;
        private void Awake()
        {
            _initChaseStatus = chasingDisabled;
        }

        void IKillableComponent.KillableAwake()
        {
            // The job is not touched here; the next OnEnable builds a fresh element from this
            // restored flag.
            chasingDisabled = _initChaseStatus;
            //Dependent on Enable and Disable to update job status - don't call anything here
        }

        private void OnEnable()
        {
            // speedMult in the 0 to 100 range maps to a lerpFactor of 0 to 10, for example 1 gives
            // 0.1; a speedMult of 0 turns smoothing off.
            _jobData = new SmoothDampenJobElement
            {
                mover = transform,
                setter = moveTarget == null ? transform : moveTarget,
                offset = chaseOffset,
                smoothing = !chasingDisabled && speedMult > 0f,
                lerpFactor = speedMult / 10f
            };
            JobScheduler.UpdateJobScheduler.Register<SmoothDampenJob, SmoothDampenJobElement>(this, _jobData);
        }
        
        private void OnDisable()
        {
            // Mover and move target will never share a common parent, so there is no reason to smoothly assign their parent 
            
            JobScheduler.UpdateJobScheduler.Withdraw<SmoothDampenJob, SmoothDampenJobElement>(this);
        }

        public void SetChaseDisabled(bool status)
        {
            chasingDisabled = status;
            
            //Editor AwakeInEditMode triggers Awake on editor changes, so we need to prevent this from occurring
            if (!Application.isPlaying || ActiveMap.ActiveMap.Current == null)
            {
                return;
            }
            
            UpdateJob();
        }

        public void UpdateJob()
        {
            _jobData = new SmoothDampenJobElement
            {
                mover = transform,
                setter = moveTarget == null ? transform : moveTarget,
                offset = chaseOffset,
            };
            
            // Chasing enabled uses the same speedMult rules as OnEnable; chasing disabled pushes
            // smoothing false with a lerpFactor of 0.
            if (!chasingDisabled)
            {
                _jobData.smoothing = speedMult > 0f;
                _jobData.lerpFactor = speedMult / 10f;
                JobScheduler.UpdateJobScheduler.UpdateJobData<SmoothDampenJob, SmoothDampenJobElement>(this, _jobData);
                return;                
            }
            _jobData.smoothing = false;
            _jobData.lerpFactor = 0f;
            JobScheduler.UpdateJobScheduler.UpdateJobData<SmoothDampenJob, SmoothDampenJobElement>(this, _jobData);
        }
    }
}
