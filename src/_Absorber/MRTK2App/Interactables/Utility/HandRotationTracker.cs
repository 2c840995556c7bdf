/*
 * Shows the god-mode content while a palm is turned to a set X angle, and shows the settings
 * object while the tracked hand holds a particular finger pose. Start records each submenu's
 * authored local position. OnFirstHandDetected starts a per-frame loop that runs until
 * OnLastHandDetected cancels it. Each frame the loop tests palm rotation, toggles godModeContent,
 * mirrors menu positions to the tracked hand's side and checks the finger pose. OnLastHandDetected
 * also hides the content and swaps in a fresh token source so the next detection can start a new
 * loop.
 */
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Managers.Scene;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    public class HandRotationTracker : MonoBehaviour
    {
        [SerializeField]
        private SolverHandler handler;

        [SerializeField]
        private GameObject godModeContent;

        [SerializeField]
        private GameObject settings;
        
        [SerializeField] 
        private List<GameObject> subMenus = new List<GameObject>();
        
        /// <summary>
        /// Target palm X Euler angle in degrees; with error it defines the activation window, e.g.
        /// 60 and 30 accept any X from 30 to 90.
        /// </summary>
        [SerializeField]
        private float xActivationRotation;

        [SerializeField]
        private float error = 30f;

        /// <summary>
        /// Replaced after each cancel, because a cancelled source stays cancelled and a loop
        /// started with its token would exit at once.
        /// </summary>
        private CancellationTokenSource _trackingHand = new();
        /// <summary>
        /// Authored local positions keyed by transform, filled in Start; SetMenuSide indexes into
        /// it, so only transforms recorded here can be repositioned.
        /// </summary>
        private readonly Dictionary<Transform, Vector3> _menuPositions = new ();

        [SerializeField]
        private Handedness handedness;

        private void Start()
        {
            foreach (var subMenu in subMenus)
            {
                _menuPositions.Add(
                    subMenu.transform,
                    subMenu.transform.localPosition
                );
            }
        }

        public void OnFirstHandDetected()
        {
            CheckHandRotation(_trackingHand.Token).Forget();
        }

        public void OnLastHandDetected()
        {
            _trackingHand.Cancel();
            _trackingHand = new CancellationTokenSource();
            ActiveContent(false);
        }

        /// <summary>
        /// Curl boundary for IsAdvanceGesture: below it a finger counts as extended, above it as
        /// folded.
        /// </summary>
        private const float FoldThreshold = 0.7f;
        private async UniTaskVoid CheckHandRotation(CancellationToken cancelToken)
        {
            // Runs once per frame; leaving play mode, disabling the component or cancelling the
            // token ends it at the next check.
            while(Application.isPlaying && isActiveAndEnabled && !cancelToken.IsCancellationRequested)
            {
                bool rotationX;

                // With Both configured and a dominant hand reported, either palm inside the window
                // activates; otherwise only the hand the solver currently tracks is tested.
                if (handedness == Handedness.Both && GodHandManager.Instance.RawDominantHand != null)
                {
                    MixedRealityPose leftPose, rightPose;

                    HandJointUtils.TryGetJointPose(
                        TrackedHandJoint.Palm,
                        Handedness.Left,
                        out leftPose
                    );

                    HandJointUtils.TryGetJointPose(
                        TrackedHandJoint.Palm,
                        Handedness.Right,
                        out rightPose
                    );

                    // The difference is taken on raw 0 to 360 angles without wrap-around: with a
                    // target of 10 and error 30, an X of 350 differs by 340 and does not count.
                    rotationX = Mathf.Abs(leftPose.Rotation.eulerAngles.x - xActivationRotation) <= error ||
                        Mathf.Abs(rightPose.Rotation.eulerAngles.x - xActivationRotation) <= error;
                } 
                else 
                {
                    MixedRealityPose pose;
                    HandJointUtils.TryGetJointPose(
                        TrackedHandJoint.Palm,
                        handler.CurrentTrackedHandedness,
                        out pose
                    );
                    
                    rotationX = Mathf.Abs(pose.Rotation.eulerAngles.x - xActivationRotation) <= error;
                }
                ActiveContent(rotationX);
                CheckAdvanceMenuState();

                await UniTask.NextFrame();
            }
        }
        
        /// <summary>
        /// When the scene is not loaded the content is forced hidden and no positions change;
        /// otherwise menus are placed on the tracked hand's side every frame, whether shown or
        /// hidden.
        /// </summary>
        private void ActiveContent(bool isVisible)
        {
            if (!SceneState.IsSceneLoaded)
            {
                godModeContent.SetActive(false);
                return;
            }
            godModeContent.SetActive(isVisible);
            var leftH = handler.CurrentTrackedHandedness == Handedness.Left;
            foreach (var subMenu in subMenus)
            {
                SetMenuSide(
                    subMenu.transform,
                    leftH
                );
            }
            SetMenuSide(
                godModeContent.transform,
                leftH
            );
        }
        
        private void SetMenuSide(
            Transform menuObject,
            bool isLeftHand
        )
        {
            var pos = _menuPositions[menuObject];

            // Authored positions are for the left hand; the right hand gets the offset mirrored on X.
            menuObject.localPosition = isLeftHand
                ? pos
                : new Vector3(-pos.x, pos.y, pos.z);
        }
            
        /// <summary>
        /// When no palm pose is available for either hand the gesture check is skipped and settings
        /// keeps its current state.
        /// </summary>
        private void CheckAdvanceMenuState()
        {
            if (
                !HandJointUtils.TryGetJointPose(
                    TrackedHandJoint.Palm,
                    Handedness.Both,
                    out _
                ))
                return;
            
            SetAdvanceMenuState(IsAdvanceGesture(handler.CurrentTrackedHandedness));
        }

        private void SetAdvanceMenuState(bool state)
        {
            // In the editor the settings object is always shown, whatever the gesture.
            if (Application.isEditor)
                state = true;

            settings.SetActive(state);
        }

        /// <summary>
        /// True when thumb, index and little finger are extended (curl below 0.7) while middle and
        /// ring fingers are folded (curl above 0.7); a curl of exactly 0.7 fails both tests.
        /// </summary>
        private bool IsAdvanceGesture(Handedness trackedHand)
        {
            return (
                HandPoseUtils.ThumbFingerCurl(trackedHand) < FoldThreshold &&
                HandPoseUtils.IndexFingerCurl(trackedHand) < FoldThreshold &&
                HandPoseUtils.MiddleFingerCurl(trackedHand) > FoldThreshold &&
                HandPoseUtils.RingFingerCurl(trackedHand) > FoldThreshold &&
                HandPoseUtils.PinkyFingerCurl(trackedHand) < FoldThreshold
            );
        }
    }
}
