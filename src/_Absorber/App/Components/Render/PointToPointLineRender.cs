/*
 * Draws a line between two transforms by registering an element with the UpdateJobScheduler update
 * job, keyed by this component, and withdrawing it again. Without pooling, OnEnable starts
 * AwaitReady, which waits until both points and the mesh container are assigned before
 * registering, and OnDisable cancels that wait and withdraws. With usePooling set, those Unity
 * callbacks do nothing and the IKillableComponent start and destroy calls register and withdraw
 * instead. _isRegistered keeps the element from being registered twice.
 */
using System.Threading;
using _Absorber.Core.Jobs;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using UnityEngine;
using UpdateJobScheduler = JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler;

namespace _Absorber.App.Components.Render
{
    public class PointToPointLineRender: MonoBehaviour, IKillableComponent
    {
        private const float MinLineSize = 0.01f;

        [SerializeField] private Transform point1;
        [SerializeField] private Transform point2;

        [SerializeField] private bool hasTooltip;
        [SerializeField] private GameObject toolTipTemplate;

        [SerializeField] private float lineWidth = 0.002500f;
        [SerializeField] private GameObject meshContainer;

        [SerializeField] private bool toggleScaleWidth;
        [SerializeField] private bool autoLink;
        [SerializeField] private bool usePooling;

        
        private GameObject toolTip;
        private CancellationTokenSource _cts = new();
        
        public Transform Point1
        {
            get => point1;
            set => point1 = value;
        }

        public Transform Point2
        {
            get => point2;
            set => point2 = value;
        }

        public GameObject MeshContainer => meshContainer;

        private void Awake()
        {
            // The tooltip is created as a child of this object, so it moves and is destroyed with
            // it.
            if (hasTooltip)
            {
                toolTip = Instantiate(toolTipTemplate, this.transform);
            }

            // Awake runs before the first OnEnable, so the parent is already in point1 when
            // AwaitReady checks it.
            if (autoLink)
            {
                point1 = transform.parent;
            }
        }

        private bool _isRegistered;
        
        private void OnEnable()
        {
            if (usePooling)
                return;
            
            // Linked to destroyCancellationToken so destroying the object also ends a pending
            // wait.
            this._cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);
            AwaitReady(_cts.Token).Forget();
        }

        private void OnDisable()
        {
            if (usePooling)
                return;
            
            // Cancelling stops an AwaitReady still waiting, so a component disabled before it was
            // ready does not register later.
            if (!_cts.IsCancellationRequested)
            {
                _cts.Cancel();
            }

            if (!_isRegistered)
                return;

            UpdateJobScheduler.Withdraw<PointToPointLineJob, PointToPointLineJobElement>(this);
            _isRegistered = false;
        }

        private async UniTaskVoid AwaitReady(CancellationToken cancelToken)
        {
            await UniTask.WaitUntil(() =>
            {
                return point1 != null && point2 != null && meshContainer != null;
            }, cancellationToken: cancelToken);

            if (cancelToken.IsCancellationRequested)
            {
                return;
            }

            // Skips registration if KillableStart already registered this component.
            if (_isRegistered)
            {
                return;
            }

            PointToPointLineJobElement elem = new PointToPointLineJobElement()
            {
                p1 = point1,
                p2 = point2,
                ownerTransform = transform,
                target = meshContainer.transform,
                lineWidth = lineWidth,
                useScale = toggleScaleWidth
            };
            
            UpdateJobScheduler.Register<PointToPointLineJob, PointToPointLineJobElement>(this, elem);
            _isRegistered = true;
        }

        /// <summary>
        /// Registers at once without waiting, so point1, point2 and meshContainer must already be
        /// assigned; meshContainer.transform is read directly.
        /// </summary>
        void IKillableComponent.KillableStart()
        {
            if (_isRegistered)
            {
                return;
            }

            PointToPointLineJobElement elem = new PointToPointLineJobElement()
            {
                p1 = point1,
                p2 = point2,
                ownerTransform = transform,
                target = meshContainer.transform,
                lineWidth = lineWidth,
                useScale = toggleScaleWidth
            };
            
            UpdateJobScheduler.Register<PointToPointLineJob, PointToPointLineJobElement>(this, elem);
            _isRegistered = true;
        }

        /// <summary>
        /// Withdraws only when registered, so a second call does nothing.
        /// </summary>
        void IKillableComponent.KillableDestroy()
        {
            if (!_isRegistered)
            {
                return;
            }
            
            UpdateJobScheduler.Withdraw<PointToPointLineJob, PointToPointLineJobElement>(this);
            _isRegistered = false;
        }
    }
}
