/*
 * Marks the tracked hand of the chosen handedness as colliding with scene geometry. It runs a box
 * overlap test for each selected joint through a HandRejectionDrcSystem and shows a cyan front
 * outline while any joint overlaps. Initialize must run first to create that system, and
 * EnableHandRejection then switches the per-frame work on or off. While enabled, Update starts a
 * collision pass every frame and, at the configured rate, a wider box query around the index tip.
 * Each pass picks the hand from the hand-capture mediator and changes the outline only when the
 * collided state changes, with a flag letting only one pass run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.AresBasicHandVisualizer;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.Transforms;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.CollisionTools
{
    public class HandRejectionMediator : BaseCalriNiaGUIMediator
    {
        [Inject]
        private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;

        /// <summary>
        /// Seconds between near-object queries around the index tip; the per-frame collision pass
        /// is not throttled by it.
        /// </summary>
        [SerializeField] private float _nearObjectDetectionRate = 0.1f;
        private float _timer;

        public bool IsEnable { get; private set; }

        /// <summary>
        /// False while a collision pass is awaiting its box tests; later passes wait on it, so
        /// passes do not overlap.
        /// </summary>
        private bool _isProcessFinish = true;
        public Handedness CurrentHandedness { get; private set; } = Handedness.Right;
        /// <summary>
        /// Fixed extent of the box used by FindNearObjectsAsync, much larger than any per-joint
        /// extent.
        /// </summary>
        static readonly Vector3 JOINT_BOUND_EXTENT = new Vector3(0.4f, 0.4f, 0.4f);

        /// <summary>
        /// When set, a copy of _handJointPrefab is placed at each tested joint and scaled to its
        /// box, for visual checking.
        /// </summary>
        [Header("Debug:")] [SerializeField] private bool _debugJoints;
        [SerializeField] private GameObject _handJointPrefab = null;

        /// <summary>
        /// Debug joint objects keyed by joint, created once and then moved on each pass; they are
        /// destroyed and the map is emptied when no hand is found.
        /// </summary>
        private readonly Dictionary<TrackedHandJoint, GameObject> _jointToGameObjectsMap =
            new Dictionary<TrackedHandJoint, GameObject>();

        private HandRejectionDrcSystem _handRejectionDrcSystem;

        public override void Initialize()
        {
            _handRejectionDrcSystem = new HandRejectionDrcSystem();
            _handRejectionDrcSystem.Initialize();
        }

        public void EnableHandRejection(bool enable)
        {
            IsEnable = enable;

            // Turning off clears a visible outline at once, because UpdateHandModel ignores
            // results while disabled and would never remove it.
            if (!enable)
            {
                var handObject = GetHandObject();
                if (handObject != null && handObject.AresRiggedHandVisualizer.IsCollided)
                {
                    SetHandOutline(false, handObject);
                    handObject.AresRiggedHandVisualizer.IsCollided = false;
                }
            }
        }

        protected override void OnDestroy()
        {
            // Initialize may not have run, so there may be no system to tear down.
            if (_handRejectionDrcSystem == null)
                return;

            _handRejectionDrcSystem.OnDestroy();
        }

        public void SetHandedness(Handedness handedness)
        {
            CurrentHandedness = handedness;
        }

        void Update()
        {
            if (!IsEnable)
            {
                // Resetting keeps a later enable from firing the near-object query at once on time
                // accumulated earlier.
                _timer = 0;
                return;
            }

            _timer += Time.deltaTime;

            // Example: at 60 fps (delta about 0.0167 s) with the default rate of 0.1 s, the query
            // fires about once every six frames. The timer restarts from zero rather than carrying
            // over the remainder.
            if (_timer >= _nearObjectDetectionRate)
            {
                _timer = 0;
                FindNearObjectsAsync();
            }

            // Started every frame without awaiting; overlapping calls are held back by
            // _isProcessFinish.
            CollisionDetectionAsync();
        }

        RiggedHandObject GetHandObject()
        {
            var handObjects = _handCapturePanelGUIMediator.ActiveRiggedHandObjects;

            if (handObjects.IsNullOrEmpty())
            {
                return null;
            }

            // Picks the first non-animated hand whose handedness matches CurrentHandedness; gives
            // null when the list is null, empty or has no match.
            return handObjects.FirstOrDefault(handObject =>
                !handObject.IsAnimatedHands() && handObject.GetHandedness == CurrentHandedness);
        }

        void ClearJointsObjects()
        {
            if (_jointToGameObjectsMap.Count == 0) return;

            _jointToGameObjectsMap.ForEach(kvp => { Destroy(kvp.Value); });
            _jointToGameObjectsMap.Clear();
        }

        async UniTask CollisionDetectionAsync()
        {
            var handObject = GetHandObject();

            if (handObject == null)
            {
                ClearJointsObjects();

                return;
            }

            var aresRiggedHandVisualizer = handObject.AresRiggedHandVisualizer;
            var jointsTransformInfos = aresRiggedHandVisualizer.JointsTransformInfos;

            // The hand and its joint data are read before waiting, so the result is applied to the
            // hand seen when this call began.
            await UniTask.WaitUntil(() => _isProcessFinish, PlayerLoopTiming.Update);

            // Set before the overlap tests so that later calls keep waiting until this pass
            // completes.
            _isProcessFinish = false;

            var isCollided = await CollisionTaskAsync(jointsTransformInfos);

            _isProcessFinish = true;

            UpdateHandModel(handObject, isCollided);
        }

        void UpdateHandModel(RiggedHandObject handObject, bool isIntersect)
        {
            // Re-checked because hand rejection may have been disabled while the pass was
            // awaiting; applying the result then would bring back the outline that
            // EnableHandRejection just cleared.
            if (handObject == null || !IsEnable)
                return;

            var aresRiggedHandVisualizer = handObject.AresRiggedHandVisualizer;

            // The outline is touched only when the state changes, while IsCollided is written
            // every time to record the latest result.
            if (isIntersect)
            {
                if (!aresRiggedHandVisualizer.IsCollided)
                {
                    SetHandOutline(true, handObject);
                }

                aresRiggedHandVisualizer.IsCollided = true;
            }
            else
            {
                if (aresRiggedHandVisualizer.IsCollided)
                {
                    SetHandOutline(false, handObject);
                }

                aresRiggedHandVisualizer.IsCollided = false;
            }
        }

        private void SetHandOutline(bool isCollide, RiggedHandObject handObject)
        {
            var outline = handObject.OutlineComponent;
            // Disabling only turns the component off; the front and back settings and the colour
            // are set only when enabling.
            outline.enabled = isCollide;

            if (isCollide)
            {
                outline.FrontParameters.Enabled = true;
                outline.BackParameters.Enabled = false;
                outline.FrontParameters.Color = Color.cyan;
            }
        }

        async Task<bool> CollisionTaskAsync(TransformInfo[] jointsTransformInfos)
        {
            var collisionTasks = new List<Task<bool>>();

            for (var i = 0; i < jointsTransformInfos.Length; i++)
            {
                var jointTransform = jointsTransformInfos[i];

                // A joint with a zero local position or an identity local rotation is left out of
                // the test.
                if (jointTransform.LocalPosition == Vector3.zero ||
                    jointTransform.LocalRotation == Quaternion.identity)
                    continue;

                // The array index is taken as the joint, so JointsTransformInfos must follow the
                // TrackedHandJoint order.
                var jointType = (TrackedHandJoint)i;

                var jointBoundExtent = GetJointBoundExtent(jointType);

                // Joints with no entry in GetJointBoundExtent get zero and are not tested.
                if (jointBoundExtent == Vector3.zero)
                    continue;

                if (_debugJoints)
                {
                    if (_jointToGameObjectsMap.TryGetValue(jointType, out var jointGameObject))
                    {
                        jointGameObject.transform.position = jointTransform.LocalPosition;
                        jointGameObject.transform.rotation = jointTransform.LocalRotation;
                    }
                    else
                    {
                        var jointSphere = Instantiate(_handJointPrefab, jointTransform.LocalPosition,
                            jointTransform.LocalRotation);
                        _jointToGameObjectsMap.Add(jointType, jointSphere);
                        // Scale is twice the extent. For example, the palm's (0.005, 0.015, 0.03)
                        // gives a scale of (0.01, 0.03, 0.06).
                        jointSphere.transform.localScale = jointBoundExtent * 2;
                    }
                }

                // A fresh, empty DRCM list is passed for every joint.
                var task = _handRejectionDrcSystem.CollisionOverlapBoxAsync(jointTransform.LocalPosition, jointBoundExtent,
                    jointTransform.LocalRotation, new List<DynamicRaycastJobs.DRCM>());

                collisionTasks.Add(task);
            }

            // All joint tests run together, and the hand counts as collided if any one reports
            // true. With no tested joints the result is false.
            await Task.WhenAll(collisionTasks);
            return collisionTasks.Any(task => task.Result);
        }

        /// <summary>
        /// Returns the box extent for a joint's overlap test; the test also receives the joint
        /// rotation. Joints not listed get Vector3.zero, which CollisionTaskAsync treats as a skip.
        /// </summary>
        static Vector3 GetJointBoundExtent(TrackedHandJoint jointType)
        {
            var jointBoundExtent = Vector3.zero;
            switch (jointType)
            {
                case TrackedHandJoint.Palm:
                    jointBoundExtent = new Vector3(0.005f, 0.015f, 0.03f);
                    break;
                case TrackedHandJoint.IndexTip:
                case TrackedHandJoint.MiddleTip:
                    jointBoundExtent = new Vector3(0.0075f, 0.005f, 0.0075f);
                    break;
                case TrackedHandJoint.RingTip:
                    jointBoundExtent = new Vector3(0.007f, 0.005f, 0.0065f);
                    break;
                case TrackedHandJoint.PinkyTip:
                    jointBoundExtent = new Vector3(0.0075f, 0.005f, 0.006f);
                    break;
                case TrackedHandJoint.ThumbDistalJoint:
                case TrackedHandJoint.ThumbTip:
                    jointBoundExtent = new Vector3(0.01f, 0.006f, 0.01f);
                    break;
                case TrackedHandJoint.MiddleKnuckle:
                    jointBoundExtent = new Vector3(0.01f, 0.01f, 0.035f);
                    break;
                case TrackedHandJoint.RingKnuckle:
                    jointBoundExtent = new Vector3(0.01f, 0.01f, 0.03f);
                    break;
                case TrackedHandJoint.ThumbProximalJoint:
                    jointBoundExtent = new Vector3(0.005f, 0.005f, 0.01f);
                    break;
                case TrackedHandJoint.IndexMiddleJoint:
                case TrackedHandJoint.IndexDistalJoint:
                case TrackedHandJoint.MiddleMiddleJoint:
                case TrackedHandJoint.MiddleDistalJoint:
                    jointBoundExtent = new Vector3(0.005f, 0.005f, 0.0075f);
                    break;
                case TrackedHandJoint.RingMiddleJoint:
                case TrackedHandJoint.RingDistalJoint:
                    jointBoundExtent = new Vector3(0.005f, 0.005f, 0.0065f);
                    break;
                case TrackedHandJoint.PinkyMiddleJoint:
                case TrackedHandJoint.PinkyDistalJoint:
                    jointBoundExtent = new Vector3(0.005f, 0.005f, 0.006f);
                    break;
            }

            return jointBoundExtent;
        }

        async UniTask FindNearObjectsAsync()
        {
            var handObject = GetHandObject();

            if (handObject == null)
            {
                ClearJointsObjects();

                return;
            }

            var jointsTransformInfos = handObject.AresRiggedHandVisualizer.JointsTransformInfos;
            // The box is axis-aligned (identity rotation) and centred on the index tip, which is
            // looked up by its enum value used as an array index.
            var jointTransform = jointsTransformInfos[(int)TrackedHandJoint.IndexTip];
            await _handRejectionDrcSystem.CollisionAABBTestAsync(jointTransform.LocalPosition, JOINT_BOUND_EXTENT,
                Quaternion.identity);
        }
    }
}
