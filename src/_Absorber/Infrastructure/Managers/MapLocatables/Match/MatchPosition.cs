/*
 * Keeps two transforms' positions matched by registering a MatchPositionJobElement with
 * UpdateJobScheduler; this component never moves anything itself. OnEnable resolves the target,
 * falling back to the parent UniversalDevice's RenderContainer. It then picks from matchLogic
 * which transform moves and which one supplies the position, and registers the element under
 * EarlyMatchPositionJob or MatchPositionJob. OnDisable withdraws the element from that same job.
 * The public setters change fields and then call UpdateRegistry, which patches the stored element
 * and registers it again while the component is enabled.
 */
using UnityEngine;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using JobIt.Runtime.Impl.JobScheduler;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Match
{
    public class MatchPosition : MonoBehaviour
    {
        /// <summary>
        /// Sets the direction of matching: TransformToTarget makes target the mover and this
        /// transform the setter, and any other value swaps the two.
        /// </summary>
        [SerializeField] MatchLogic matchLogic = MatchLogic.TransformToTarget;

        // This should be the container
        [SerializeField] private Transform target;
        [SerializeField] private bool localOffset;
        [SerializeField] private Vector3 offset;

        [SerializeField] private bool positionSmoothing;
        [SerializeField, Range(0, 10)] private float lerpFactor;
        /// <summary>
        /// Chooses EarlyMatchPositionJob over MatchPositionJob; OnEnable, OnDisable and
        /// UpdateRegistry all read it, so registration and withdrawal use the same job type.
        /// </summary>
        [SerializeField] private bool useEarlyMatching;

        Transform _mover;
        Transform _setter;

        /// <summary>
        /// The element handed to the scheduler, kept so UpdateRegistry can patch its fields before
        /// registering again.
        /// </summary>
        MatchPositionJobElement _jobData;
        /// <summary>
        /// True only after a registration, so OnDisable skips Withdraw when OnEnable returned early
        /// for lack of a target.
        /// </summary>
        bool _isRegistered;

        public Transform Target => target;
        public bool LocalOffset
        {
            get => localOffset;
            set
            {
                localOffset = value;
                UpdateRegistry();
            }
        }

        public MatchLogic MatchType
        {
            get => matchLogic;
            set
            {
                UpdateMatchLogic(value);
            }
        }


        private void OnEnable()
        {
            // A target found here is stored in the serialized field, so later enables and
            // UpdateRegistry reuse it without searching again.
            if (target == null)
                target = this.GetComponentInParent<UniversalDevice>()?.RenderContainer?.transform;

            // With no target and no parent device, nothing is registered and _isRegistered stays
            // false.
            if (target == null)
                return;

            // Same mover and setter choice as in UpdateRegistry; the two places must stay in step.
            _mover = matchLogic == MatchLogic.TransformToTarget ? target : transform;
            _setter = matchLogic == MatchLogic.TransformToTarget ? transform : target;
            _jobData = new MatchPositionJobElement
            {
                mover = _mover,
                setter = _setter,
                lerpFactor = lerpFactor,
                localOffset = localOffset,
                smoothing = positionSmoothing,
                offset = offset
            };
            if (useEarlyMatching)
                UpdateJobScheduler.Register<EarlyMatchPositionJob, MatchPositionJobElement>(this, _jobData);
            else
                UpdateJobScheduler.Register<MatchPositionJob, MatchPositionJobElement>(this, _jobData);
            _isRegistered = true;
        }

        private void OnDisable()
        {
            if (!_isRegistered)
                return;

            // useEarlyMatching is not changed by this class, so this withdraws from the job type
            // that OnEnable or UpdateRegistry registered with.
            if (useEarlyMatching)
                UpdateJobScheduler.Withdraw<EarlyMatchPositionJob, MatchPositionJobElement>(this);
            else
                UpdateJobScheduler.Withdraw<MatchPositionJob, MatchPositionJobElement>(this);

            _isRegistered = false;
        }

        public void UpdateMatchLogic(MatchLogic newLogic)
        {
            matchLogic = newLogic;
            UpdateRegistry();
        }

        /// <summary>
        /// newOffset defaults to Vector3.zero, so a call without it clears any earlier offset.
        /// </summary>
        public void SetTarget(Transform newTarget, Vector3 newOffset = default)
        {
            target = newTarget;
            offset = newOffset;
            UpdateRegistry();
        }

        /// <summary>
        /// lerp defaults to 1; the inspector's 0 to 10 Range does not limit values passed here.
        /// </summary>
        public void UpdateSmoothing(bool smoothing, float lerp = 1)
        {
            positionSmoothing = smoothing;
            lerpFactor = lerp;
            UpdateRegistry();
        }

        /// <summary>
        /// Re-registers with the updated data; while disabled nothing is registered, and OnEnable
        /// registers with the current values.
        /// </summary>
        void UpdateRegistry()
        {
            // With a null target, an earlier registration, if any, stays as it was with its old
            // data; SetTarget(null) therefore does not withdraw.
            if (target == null || !isActiveAndEnabled)
                return;

            _mover = matchLogic == MatchLogic.TransformToTarget ? target : transform;
            _setter = matchLogic == MatchLogic.TransformToTarget ? transform : target;
            _jobData.mover = _mover;
            _jobData.setter = _setter;
            _jobData.offset = offset;
            _jobData.localOffset = localOffset;
            _jobData.smoothing = positionSmoothing;
            _jobData.lerpFactor = lerpFactor;
            if (useEarlyMatching)
                UpdateJobScheduler.Register<EarlyMatchPositionJob, MatchPositionJobElement>(this, _jobData);
            else
                UpdateJobScheduler.Register<MatchPositionJob, MatchPositionJobElement>(this, _jobData);
            _isRegistered = true;
        }

    }
}
