/*
 * Drives a humanoid avatar's Animator from tracked head and hand transforms. SetupAvatar must run
 * first; after that, OnAnimatorIK points the head at a target placed in front of the tracked head,
 * pulls both hands to the tracked wrists and palms, turns the body to the head's yaw and shifts
 * the parent backwards. LateUpdate then copies tracked finger joint rotations onto the rig's
 * finger bones, corrected by per-hand reorientation quaternions built from the serialized model
 * axes. Head, left hand and right hand each have a fade controller whose IkPower ramps between 0
 * and 1 over stateChangeTime when its active flag flips, and that power becomes the IK weight.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Network.Avatar.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.Avatar.Impl
{
    /// <summary>
    /// The Animator is required on this object, and Awake finds it with GetComponentInChildren,
    /// which checks this object first.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    [AbsLog("")]
    public class AbsorberAvatarIKControlBase : MonoBehaviour
    {
        /// <summary>
        /// Seconds for a limb's IK weight to ramp fully between 0 and 1. It is passed to each fade
        /// controller in Awake, so changes made after Awake are not picked up.
        /// </summary>
        [SerializeField] private float stateChangeTime = 0.5f;
        /// <summary>
        /// Model-space axes along which the rig's fingers point and toward which its palms face.
        /// Awake turns each hand's pair of axes into a reorientation quaternion.
        /// </summary>
        [SerializeField] private Vector3 modelLeftFingerPointing = new Vector3(0, 1, 0);
        [SerializeField] private Vector3 modelLeftPalmFacing = new Vector3(0, 0, 1);
        [SerializeField] private Vector3 modelRightFingerPointing = new Vector3(0, 1, 0);
        [SerializeField] private Vector3 modelRightPalmFacing = new Vector3(0, 0, 1);
        
        
        /// <summary>
        /// Distance the parent is pushed opposite the look direction on every IK pass.
        /// </summary>
        [SerializeField] private float _backwardsOffsetFactor = 0.2f;
        
        
        /// <summary>
        /// Filled once in Awake, so renderers added under this object later are not toggled by
        /// SetAvatarViewState.
        /// </summary>
        private readonly List<Renderer> _rendList = new List<Renderer>();
        
        /// <summary>
        /// Reads true if any of the three limbs is active. Setting it assigns the same flag to all
        /// three limbs, and each starts its own fade only if its flag actually changed.
        /// </summary>
        public bool IkActive
        {
            get => _leftHandIKController.IsActive | _rightHandIKController.IsActive | _headIKController.IsActive;
            set => _leftHandIKController.IsActive = _rightHandIKController.IsActive = _headIKController.IsActive = value;
        }

        public bool HeadActive
        {
            get => _headIKController.IsActive;
            set => _headIKController.IsActive = value;
        }

        public bool LeftHandActive
        {
            get => _leftHandIKController.IsActive;
            set => _leftHandIKController.IsActive = value;
        }

        public bool RightHandActive
        {
            get => _rightHandIKController.IsActive;
            set => _rightHandIKController.IsActive = value;
        }

        protected Animator Animator;
        private IkLimbFadeController _leftHandIKController;
        private IkLimbFadeController _rightHandIKController;
        private IkLimbFadeController _headIKController;

        /// <summary>
        /// Guards OnAnimatorIK and LateUpdate. It is set only by a SetupAvatar call whose three
        /// arguments all pass the null check.
        /// </summary>
        private bool _isSetup;
        /// <summary>
        /// Look target owned by this component and parented to the tracked head.
        /// </summary>
        private GameObject _headReferenceObj;

        private AbsorberAvatarHead _avatarHead;
        private AbsorberAvatarHand _avatarLeftHand;
        private AbsorberAvatarHand _avatarRightHand;


        /// <summary>
        /// Lazy, so the quaternion is built from the serialized axes on the first finger update and
        /// later changes to those axes are ignored. Before Awake the property falls back to
        /// identity.
        /// </summary>
        private Lazy<Quaternion> _leftHandReorientLazy;
        private Quaternion LeftHandReorientationRotation => _leftHandReorientLazy?.Value ?? Quaternion.identity;
        private Lazy<Quaternion> _rightHandReorientLazy;
        private Quaternion RightHandReorientationRotation => _rightHandReorientLazy?.Value ?? Quaternion.identity;


        /// <summary>
        /// Static, so every instance shares it.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<AbsorberAvatarIKControlBase>);
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration, before the scene loads. If the logger was already
        /// created, a fresh lazy replaces it, so a logger from an earlier play session in the same
        /// domain is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated is false) return;
            _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<AbsorberAvatarIKControlBase>);
        }

        public void Awake()
        {
            Animator = GetComponentInChildren<Animator>();
            
            // LookRotation maps z to the finger axis and y to the back of the hand, and its
            // inverse turns those model axes back onto z and y. With the default finger (0,1,0)
            // and palm (0,0,1), this is a quarter turn about the x axis.
            _leftHandReorientLazy = new Lazy<Quaternion>(() =>
                Quaternion.Inverse(Quaternion.LookRotation(modelLeftFingerPointing, -modelLeftPalmFacing)));
            _rightHandReorientLazy = new Lazy<Quaternion>(() =>
                Quaternion.Inverse(Quaternion.LookRotation(modelRightFingerPointing, -modelRightPalmFacing)));

            // Each controller starts inactive with power 0, so no IK is applied until a flag is
            // set true.
            _leftHandIKController = new IkLimbFadeController(stateChangeTime, this);
            _rightHandIKController = new IkLimbFadeController(stateChangeTime, this);
            _headIKController = new IkLimbFadeController(stateChangeTime, this);
            
            _rendList.AddRange(GetComponentsInChildren<Renderer>());
        }

        /// <summary>
        /// Stores the tracked head and hands and creates the head look target. If any argument is
        /// null, it logs and returns without touching earlier state, so a previous successful setup
        /// stays in effect.
        /// </summary>
        public void SetupAvatar(AbsorberAvatarHead head, AbsorberAvatarHand leftHand, AbsorberAvatarHand rightHand)
        {
            // Add null checks for parameters
            if (head == null || leftHand == null || rightHand == null)
            {
                Logger.Error(this, "Attempted to setup with invalid scripts");
                return;
            }

            _avatarHead = head;
            SetHeadLookTarget(head.transform);
            
            _avatarLeftHand = leftHand;
            _avatarRightHand = rightHand;

            // Set last, after every reference that the per-frame callbacks dereference has been
            // assigned.
            _isSetup = true;
        }

        /// <summary>
        /// Hides or shows the avatar without disabling any objects, by forcing rendering off or on
        /// for every renderer gathered in Awake.
        /// </summary>
        public void SetAvatarViewState(bool state)
        {
            _rendList.ForEach(x => x.forceRenderingOff = !state);
        }

        private void SetHeadLookTarget(Transform head)
        {
            // Repeated setup replaces the target rather than leaving the old one behind.
            if (_headReferenceObj != null)
            {
                Destroy(_headReferenceObj);
            }

            _headReferenceObj = new GameObject("IK Head Look Target");
            // worldPositionStays false keeps the local position below in the head's space, so the
            // target sits 5 units along the head's forward axis and follows its turns.
            _headReferenceObj.transform.SetParent(head, false);
            _headReferenceObj.transform.localPosition = Vector3.forward * 5;
        }

        /// <summary>
        /// Unity calls this during the Animator's IK pass, and all IK goals and weights for the
        /// frame are set here.
        /// </summary>
        public void OnAnimatorIK()
        {
            if (!Animator || !_isSetup)
            {
                return;
            }

            AnimateHead();
            AnimateHands();

            // Only the head's yaw is used, so the body turns with the head but never tilts or
            // rolls.
            Quaternion animatorRotation = Quaternion.Euler(0, _avatarHead.transform.rotation.eulerAngles.y, 0);
            transform.rotation = animatorRotation;

            
            // Unit direction from the head root to the look target; the parent is moved opposite
            // to it. With the 0.2 default the offset has length 0.2 before InverseTransformVector
            // converts it into the parent's local space.
            Vector3 walkingDirection = (_headReferenceObj.transform.position - _avatarHead.HeadRoot.position).normalized;
            transform.parent.localPosition = transform.parent.InverseTransformVector(-walkingDirection * _backwardsOffsetFactor);
        }

        /// <summary>
        /// LateUpdate runs after animation has written the frame's pose, so finger rotations set
        /// here override that pose. They are copied whenever setup is done, regardless of the hand
        /// IK weights.
        /// </summary>
        private void LateUpdate()
        {
            if (!Animator || !_isSetup)
            {
                return;
            }

            SetLeftFingerHints();
            
            SetRightFingerHints();
        }

        /// <summary>
        /// Look-at is switched off with weight 0 once the head's fade power reaches 0.
        /// </summary>
        private void AnimateHead()
        {
            if (_headIKController.IkPower > 0)
            {
                Vector3 lookDir = (_headReferenceObj.transform.position - _avatarHead.HeadRoot.position).normalized;
                
                // Get horizontal direction of looking
                Vector3 lookDirFlat = lookDir;
                lookDirFlat.y = 0;
                lookDirFlat = lookDirFlat.normalized;

                // Pitch between the flat and the real look direction, measured about the target's
                // right axis, clamped to 20 degrees on one side and 45 on the other, then made
                // positive. For a real pitch of 60 degrees toward the 45 side, the head turns 45
                // degrees from horizontal; for a pitch of 10 it turns the full 10.
                float angleBetween = Mathf.Abs(Mathf.Clamp(Vector3.SignedAngle(lookDirFlat, lookDir, _headReferenceObj.transform.right), -20, 45));

                Vector3 cappedAngleLookPos = _avatarHead.HeadRoot.transform.position;
                // Rotates from the flat direction toward the real one by at most that angle. Both
                // are unit vectors, so the look point lies one unit from the head root.
                cappedAngleLookPos += Vector3.RotateTowards(lookDirFlat, lookDir, angleBetween * Mathf.Deg2Rad, 10);

                // The fade power doubles as the look-at weight, so the head eases in and out over
                // stateChangeTime.
                Animator.SetLookAtWeight(_headIKController.IkPower);
                Animator.SetLookAtPosition(cappedAngleLookPos);
            }
            else
            {
                Animator.SetLookAtWeight(0);
            }
        }

        /// <summary>
        /// While a hand's fade power is above 0, its IK goal follows the tracked wrist position and
        /// the palm rotation composed with the hand's RotationOffset, weighted by that power.
        /// Otherwise both weights are cleared, so the animated pose applies.
        /// </summary>
        private void AnimateHands()
        {
            if (_leftHandIKController.IkPower > 0)
            {
                Animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, _leftHandIKController.IkPower);
                Animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, _leftHandIKController.IkPower);

                Animator.SetIKPosition(AvatarIKGoal.LeftHand, _avatarLeftHand.Wrist.position);

                Animator.SetIKRotation(AvatarIKGoal.LeftHand,
                    _avatarLeftHand.Palm.rotation * _avatarLeftHand.RotationOffset);
            }
            else
            {
                Animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0);
                Animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0);
            }

            if (_rightHandIKController.IkPower > 0)
            {
                Animator.SetIKPositionWeight(AvatarIKGoal.RightHand, _rightHandIKController.IkPower);
                Animator.SetIKRotationWeight(AvatarIKGoal.RightHand, _rightHandIKController.IkPower);

                Animator.SetIKPosition(AvatarIKGoal.RightHand, _avatarRightHand.Wrist.position);

                Animator.SetIKRotation(AvatarIKGoal.RightHand,
                    _avatarRightHand.Palm.rotation * _avatarRightHand.RotationOffset);
            }
            else
            {
                Animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0);
                Animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0);
            }
        }

        /// <summary>
        /// Copies the tracked left index, thumb, middle, ring and little finger joints onto the
        /// matching rig bones, from proximal to distal.
        /// </summary>
        private void SetLeftFingerHints()
        {
            Transform currentFinger = _avatarLeftHand.IndexRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftIndexProximal, currentFinger, _avatarLeftHand);
            
            // Each finger is walked from its root through two levels of first children, so every
            // tracked finger needs at least that depth or GetChild fails.
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftIndexIntermediate, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftIndexDistal, currentFinger, _avatarLeftHand);
            
            
            currentFinger = _avatarLeftHand.ThumbRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftThumbProximal, currentFinger, _avatarLeftHand);

            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftThumbIntermediate, currentFinger, _avatarLeftHand);

            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftThumbDistal, currentFinger, _avatarLeftHand);
            
            
            currentFinger = _avatarLeftHand.MiddleRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftMiddleProximal, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftMiddleIntermediate, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftMiddleDistal, currentFinger, _avatarLeftHand);
            
            
            currentFinger = _avatarLeftHand.RingRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftRingProximal, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftRingIntermediate, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftRingDistal, currentFinger, _avatarLeftHand);
                
            
            currentFinger = _avatarLeftHand.PinkyRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftLittleProximal, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftLittleIntermediate, currentFinger, _avatarLeftHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.LeftLittleDistal, currentFinger, _avatarLeftHand);
        }

        /// <summary>
        /// Mirrors SetLeftFingerHints, using the right hand's bones and tracked joints.
        /// </summary>
        private void SetRightFingerHints()
        {
            Transform currentFinger = _avatarRightHand.IndexRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightIndexProximal, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightIndexIntermediate, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightIndexDistal, currentFinger, _avatarRightHand);

            
            currentFinger = _avatarRightHand.ThumbRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightThumbProximal, currentFinger, _avatarRightHand);

            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightThumbIntermediate, currentFinger, _avatarRightHand);

            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightThumbDistal, currentFinger, _avatarRightHand);

            
            currentFinger = _avatarRightHand.MiddleRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightMiddleProximal, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightMiddleIntermediate, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightMiddleDistal, currentFinger, _avatarRightHand);
            
            
            currentFinger = _avatarRightHand.RingRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightRingProximal, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightRingIntermediate, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightRingDistal, currentFinger, _avatarRightHand);
            
            
            currentFinger = _avatarRightHand.PinkyRoot;
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightLittleProximal, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightLittleIntermediate, currentFinger, _avatarRightHand);
            
            currentFinger = currentFinger.GetChild(0);
            ChangeHandSpaceAndUpdateBone(HumanBodyBones.RightLittleDistal, currentFinger, _avatarRightHand);
        }

        /// <summary>
        /// Sets one rig bone's world rotation to the tracked joint rotation, first corrected by the
        /// hand's RotationOffset and then by the hand's reorientation quaternion.
        /// </summary>
        private void ChangeHandSpaceAndUpdateBone(HumanBodyBones bone, Transform currentFinger,
            AbsorberAvatarHand hand)
        {
            Transform leftIndexProximal = Animator.GetBoneTransform(bone);

            // Bones not mapped in the rig's humanoid avatar come back null and are skipped.
            if (leftIndexProximal == null)
            {
                return;
            }

            Quaternion targetRotation = currentFinger.rotation * hand.RotationOffset;
            // Any handedness other than Left uses the right hand's reorientation.
            Quaternion reorientation = hand.Handedness == IAbsorberAvatarHand.HandType.Left
                ? LeftHandReorientationRotation
                : RightHandReorientationRotation;

            // The reorientation is applied on the right, in the bone's local frame, so the model's
            // finger axis lines up with the tracked joint's forward axis.
            leftIndexProximal.rotation = targetRotation * reorientation;
        }


        /// <summary>
        /// Ramps one limb's IK power toward 1 when it is activated and toward 0 when it is
        /// deactivated. Each new fade cancels the one already running.
        /// </summary>
        [Serializable]
        internal class IkLimbFadeController
        {
            /// <summary>
            /// Current weight between 0 and 1, written only by the fade loop.
            /// </summary>
            public float IkPower { get; private set; }

            public bool IsActive
            {
                get => _isActive;
                set
                {
                    // Setting the same value again starts no new fade.
                    if (_isActive == value)
                    {
                        return;
                    }

                    // True starts a fade-in through ResetIK, and false starts a fade-out through
                    // StartFade. If the owner has been destroyed, the flag still changes but the
                    // power stays where it is.
                    if (value)
                    {
                        ResetIK();
                    }
                    else
                    {
                        StartFade();
                    }

                    _isActive = value;
                }
            }

            private bool _isActive;

            private readonly float _stateChangeTime;

            private CancellationTokenSource _cts;

            private readonly Component _unityOwner;

            /// <summary>
            /// unityOwner supplies the destroy token that ends fades together with the component.
            /// </summary>
            public IkLimbFadeController(float changeTime, Component unityOwner)
            {
                _stateChangeTime = changeTime;
                // Initial source with no fade behind it, so the first Cancel always has a source
                // to call.
                _cts = new CancellationTokenSource();
                _unityOwner = unityOwner;
            }

            private void StartFade()
            {
                // Unity's null check is true for a destroyed component.
                if (_unityOwner == null)
                {
                    // Owner has been destroyed, don't actually bother doing any animation
                    return;
                }

                // Cancelling stops the running fade before the new one starts. Linking to the
                // owner's destroy token stops the new fade if the component is destroyed.
                _cts.Cancel();
                _cts = CancellationTokenSource.CreateLinkedTokenSource(
                    _unityOwner.GetCancellationTokenOnDestroy());

                // Forget runs the fade fire-and-forget, without awaiting it.
                LerpIKPower(true, _cts.Token).Forget();
            }

            private void ResetIK()
            {
                if (_unityOwner == null)
                {
                    // Owner has been destroyed, don't actually bother doing any animation
                    return;
                }

                _cts.Cancel();
                _cts = CancellationTokenSource.CreateLinkedTokenSource(
                    _unityOwner.GetCancellationTokenOnDestroy());

                LerpIKPower(false, _cts.Token).Forget();
            }

            /// <summary>
            /// Moves IkPower from its current value toward end, advancing one frame's deltaTime per
            /// frame, and stops early when the token is cancelled.
            /// </summary>
            private async UniTaskVoid LerpIKPower(bool fadeOut, CancellationToken token)
            {
                float start = fadeOut ? 1 : 0;
                float end = fadeOut ? 0 : 1;

                // Starts from the current power so a reversed fade continues where it was. For
                // example, fading out from 0.3 starts at t = 0.7 and runs over the remaining 0.3
                // of the time; with the 0.5 default, t then equals 0.35 s. The power difference
                // is scaled by the change time to give seconds.
                float t = Mathf.Abs(start - IkPower) * _stateChangeTime;
                // t counts elapsed seconds on a 0 to _stateChangeTime scale, and dividing by
                // _stateChangeTime gives the lerp fraction.
                while (t <= _stateChangeTime && !token.IsCancellationRequested)
                {
                    float lerped = Mathf.Lerp(start, end, t / _stateChangeTime);
                    IkPower = lerped;
                    t += Time.deltaTime;

                    await UniTask.NextFrame(token);
                }

                // Pins the exact end value, because the last step inside the loop can land short
                // of it.
                IkPower = end;
            }
        }
    }
}
