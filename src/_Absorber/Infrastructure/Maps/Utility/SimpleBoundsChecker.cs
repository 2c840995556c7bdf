/*
 * Hides its owner, either a render layer element or its GameObject, and registers its transform
 * with the update job scheduler as an InBoundsCheckJob element keyed by this component. Init can
 * run from Awake or KillableStart, and Cleanup from OnDestroy or KillableDestroy. The
 * _isRegistered flag lets whichever call comes second in each pair return without registering or
 * withdrawing twice. SetOwnerVisibility is the one place that sets IsOutsideMap and the owner's
 * visibility together.
 */
using System;
using JetBrains.Annotations;
using JobIt.Runtime.Impl;
using JobScheduler = JobIt.Runtime.Impl.JobScheduler;
using UnityEngine;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Jobs.UpdateJobs.Interfaces;
using _Absorber.Infrastructure.Managers.Network.Render;
using Microsoft.Extensions.Logging;
using _Absorber.Core.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Utility
{
    /// <inheritdoc cref="IBoundsChecker" />
    /// <inheritdoc cref="IKillableComponent" />
    [AbsLog("")]
    public class SimpleBoundsChecker : MonoBehaviour, IBoundsChecker, IKillableComponent
    {
        [SerializeField] private RenderLayerElement renderController;
        /// <summary>
        /// Set only by a successful Init and cleared only by Cleanup; both lifecycles check it.
        /// </summary>
        private bool _isRegistered;

        /// <summary>
        /// <inheritdoc />
        /// <br/>Indicates if this <see cref="GameObject"/> is outside the bounds of the Absorber Map
        /// </summary>
        [field: SerializeField]
        public bool IsOutsideMap { get; private set; }

        /// <inheritdoc />
        public void Awake()
        {
            Init();
        }

        void IKillableComponent.KillableStart()
        {
            Init();
        }

        /// <inheritdoc />
        public void OnDestroy()
        {
            Cleanup();
        }

        void IKillableComponent.KillableDestroy()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            if (_isRegistered == false) return;
            // Withdraws by this component, the same key that Init registered with.
            JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler.Withdraw<InBoundsCheckJob, InBoundsCheckJobElement>(this);
            _isRegistered = false;
            // After withdrawal the object counts as outside the map, but its visibility is left as
            // it was.
            IsOutsideMap = true;
        }

        private void Init()
        {
            if (_isRegistered) return;

            // The owner starts hidden, so IsOutsideMap is true when its inverse is copied into the job
            // element below.
            SetOwnerVisibility(false);
            var newInbounds = new InBoundsCheckJobElement
            {
                backing = transform,
                isInMapBounds = !IsOutsideMap
            };

            // Registering with this component as the key lets Cleanup withdraw exactly this
            // element later.
            JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler.Register<InBoundsCheckJob, InBoundsCheckJobElement>(this, newInbounds);
            _isRegistered = true;
        }


        /// <summary>
        /// Helper method that sets the activeStatus of the relevant owner
        /// </summary>
        /// <remarks>Also manages the the <c>RenderLayer</c> when present</remarks>
        public void SetOwnerVisibility(bool active)
        {
            // Set before anything else, so it changes even when there is neither a render
            // controller nor a GameObject to act on.
            IsOutsideMap = !active;

            // When a render layer element is assigned it controls visibility alone, and the
            // GameObject's active state is left untouched.
            if (renderController != null)
            {
                renderController.SetElementStatus(active, this);
                return;
            }

            if (gameObject != null)
            {
                gameObject.SetActive(active);
            }
        }

        #region Logging

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<SimpleBoundsChecker>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<SimpleBoundsChecker>());
        }

        #endregion
    }
}
