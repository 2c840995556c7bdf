/*
 * Synchronises a user's VR controllers and tracked hands. A local instance subscribes to MRTK
 * input and writes each pose it receives into the controller transforms and hand joint containers.
 * A remote instance shows the controller visualizers and hand renderers instead. Initialize runs
 * the base first, which supplies IsLocal, InterpolationRate and SerializationProvider. It then
 * registers input, puts controller entries in slots 4 and 3, and adds one hand entry per
 * configured hand at the slot given by its handedness. Terminate removes the input handlers and
 * destroys the object after a short delay.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CalriNia.ARES.Systems.MultiUser
{
        public class VrControllerSync : ControllerSync, IMixedRealityInputHandler<MixedRealityPose>,
                IMixedRealityHandJointHandler
        {
                [SerializeField]
                private Transform _rightController;

                [SerializeField]
                private Transform _leftController;

                [SerializeField]
                private GameObject _rightVisualizer;

                [SerializeField]
                private GameObject _leftVisualizer;

                /// <summary>
                /// Each entry gives one hand's joint containers; only Right and Left entries are
                /// used.
                /// </summary>
                [SerializeField]
                private List<HandJointCollectionContainer> _handCollections;

                [SerializeField]
                private SkinnedMeshRenderer _rightHandRenderer;

                [SerializeField]
                private SkinnedMeshRenderer _leftHandRenderer;

                [SerializeField]
                private Animator _rightHandAnimator;

                [SerializeField]
                private Animator _leftHandAnimator;

                /// <summary>
                /// Joint type to container for each hand; the pose handler and the hand sync data
                /// share these containers.
                /// </summary>
                private Dictionary<TrackedHandJoint, HandJointContainer> _rightJoints = new();
                private Dictionary<TrackedHandJoint, HandJointContainer> _leftJoints = new();

                public override void Initialize(VeldeLin.Definitions.Serialization.BinarySerializationProvider serializationProvider,
                        float sendRate, bool isLocal)
                {
                        base.Initialize(serializationProvider, sendRate, isLocal);


                        RegisterController();
                        SetupVrControllerSyncContainers();
                        SetupHandSyncContainers();
                }

                private void SetupVrControllerSyncContainers()
                {
                        ControllerSynchronizationContainers[4] = new DefaultControllerSyncData(InterpolationRate,
                                _rightController, _rightVisualizer);

                        ControllerSynchronizationContainers[3] = new DefaultControllerSyncData(InterpolationRate,
                                _leftController, _leftVisualizer);
                }

                private void SetupHandSyncContainers()
                {
                        // Cleared so a repeated Initialize does not keep joints from an earlier
                        // setup.
                        _rightJoints.Clear();
                        _leftJoints.Clear();

                        foreach (HandJointCollectionContainer handCollectionContainer in _handCollections)
                        {
                                Handedness handedness = handCollectionContainer.Handedness;
                                // With MRTK's Handedness, Left is 1 and Right is 2, so hand
                                // entries take slots 1 and 2, apart from the controller slots 3
                                // and 4.
                                int index = (int)handedness;

                                if (handedness == Handedness.Right)
                                {
                                        foreach (HandJointContainer jointContainer in handCollectionContainer
                                                         .JointContainers)
                                        {
                                                TrackedHandJoint jointType = jointContainer.JointType;
                                                // Indexer assignment: a later container with the
                                                // same joint type replaces the earlier one instead
                                                // of throwing.
                                                _rightJoints[jointType] = jointContainer;
                                        }

                                        // If two collections share a handedness, their joints
                                        // merge in one dictionary and the slot is rebuilt with all
                                        // of them.
                                        ControllerSynchronizationContainers[index] = new HandControllerSyncData(
                                                InterpolationRate, SerializationProvider,
                                                handedness, _rightJoints.Values.ToArray(), _rightHandAnimator);
                                }

                                if (handedness == Handedness.Left)
                                {
                                        foreach (HandJointContainer jointContainer in handCollectionContainer
                                                         .JointContainers)
                                        {
                                                TrackedHandJoint jointType = jointContainer.JointType;
                                                _leftJoints[jointType] = jointContainer;
                                        }

                                        ControllerSynchronizationContainers[index] = new HandControllerSyncData(
                                                InterpolationRate, SerializationProvider,
                                                handedness, _leftJoints.Values.ToArray(), _leftHandAnimator);
                                }
                        }
                }

                public override void Terminate()
                {
                        UnregisterController();

                        // Destruction is delayed by 0.5 seconds instead of happening in this
                        // frame.
                        Destroy(gameObject, 0.5f);
                }

                private void RegisterController()
                {
                        // Visuals are on only for remote copies, since the local user's real
                        // devices are already tracked.
                        _rightVisualizer.SetActive(!IsLocal);
                        _leftVisualizer.SetActive(!IsLocal);
                        _rightHandRenderer.enabled = !IsLocal;
                        _leftHandRenderer.enabled = !IsLocal;

                        // Remote copies, or a scene without the MRTK input system, register no
                        // handlers, and UnregisterController skips them the same way.
                        if (!IsLocal || CoreServices.InputSystem == null) return;

                        CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler<MixedRealityPose>>(this);
                        CoreServices.InputSystem.RegisterHandler<IMixedRealitySourceStateHandler>(this);
                        CoreServices.InputSystem.RegisterHandler<IMixedRealityHandJointHandler>(this);
                }

                private void UnregisterController()
                {
                        if (!IsLocal || CoreServices.InputSystem == null) return;

                        CoreServices.InputSystem.UnregisterHandler<IMixedRealityInputHandler<MixedRealityPose>>(this);
                        CoreServices.InputSystem.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
                        CoreServices.InputSystem.UnregisterHandler<IMixedRealityHandJointHandler>(this);
                }

                public void OnInputChanged(InputEventData<MixedRealityPose> eventData)
                {
                        switch (eventData.Handedness)
                        {
                                // Unity's implicit bool skips an unassigned or destroyed
                                // transform; poses for any other handedness are ignored.
                                case Handedness.Right when _rightController:
                                        _rightController.position = eventData.InputData.Position;
                                        _rightController.rotation = eventData.InputData.Rotation;
                                        break;
                                case Handedness.Left when _leftController:
                                        _leftController.position = eventData.InputData.Position;
                                        _leftController.rotation = eventData.InputData.Rotation;
                                        break;
                        }
                }

                public void OnHandJointsUpdated(InputEventData<IDictionary<TrackedHandJoint, MixedRealityPose>> eventData)
                {
                        Handedness handedness = eventData.Handedness;
                        Dictionary<TrackedHandJoint, HandJointContainer> joints;

                        // Only Right and Left events are applied; any other handedness returns
                        // without changes.
                        switch (handedness)
                        {
                                case Handedness.Right:
                                        joints = _rightJoints;
                                        break;
                                case Handedness.Left:
                                        joints = _leftJoints;
                                        break;
                                default:
                                        return;
                        }

                        IDictionary<TrackedHandJoint, MixedRealityPose> jointPoses = eventData.InputData;

                        foreach (TrackedHandJoint jointKey in jointPoses.Keys)
                        {
                                // Joints missing from the configured collection, or whose
                                // container is not marked Used, are skipped, so only those joints
                                // take the tracked pose.
                                if (!joints.ContainsKey(jointKey)) continue;

                                HandJointContainer jointContainer = joints[jointKey];
                                if (!jointContainer.Used) continue;
                                MixedRealityPose pose = jointPoses[jointKey];

                                jointContainer.SetGlobalTransformValues(pose.Position, pose.Rotation);
                        }
                }
        }
}
