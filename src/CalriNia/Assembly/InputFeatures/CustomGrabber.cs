/*
 * Lets a tracked hand pick up and move an object by pinching the thumb and index finger near its
 * colliders, with one hand or with two. Update polls each visible hand every frame.
 * CheckIfIsGrabbing compares the finger gap with the grab and release thresholds and tests
 * collider overlap; OnGrabbingStarted then calls CustomHand.RegisterGrabbable, which stores the
 * hand's offset to the object. GrabbingUpdate moves the host from the hand's thumb and rotation.
 * For two hands, the host is reparented under a temporary helper at the thumbs' midpoint, and
 * GrabbingBothUpdate turns that helper. A separate async loop keeps IsMoving and Speed current for
 * the host.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.InputFeatures
{
    public class CustomGrabber : MonoBehaviour, IComparable<CustomGrabber>
    {
        /// <summary>
        /// Buffer size for OverlapSphereNonAlloc; if more than 10 colliders overlap the sphere, the
        /// rest are dropped and a host collider among them goes unseen.
        /// </summary>
        private const int MAX_COLLIDERS = 10;
        
        /// <summary>
        /// Three preset tunings, in world units. The release gap is larger than the grab gap, so
        /// the fingers must open past a second value to let go. With balanced values, a grab starts
        /// below 0.04 and ends above 0.045; between them nothing changes. The collision value is
        /// the radius of the overlap sphere.
        /// </summary>
        public const float STICKY_GRAB_FINGER_DISTANCE_THRESHOLD = 0.045f;
        public const float STICKY_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD = 0.05f;
        public const float STICKY_COLLISION_DISTANCE_THRESHOLD = 0.035f;

        public const float BALANCED_GRAB_FINGER_DISTANCE_THRESHOLD = 0.04f;
        public const float BALANCED_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD = 0.045f;
        public const float BALANCED_COLLISION_DISTANCE_THRESHOLD = 0.03f;

        public const float REALISTIC_GRAB_FINGER_DISTANCE_THRESHOLD = 0.025f;
        public const float REALISTIC_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD = 0.035f;
        public const float REALISTIC_COLLISION_DISTANCE_THRESHOLD = 0.015f;
        
        /// <summary>
        /// Left empty, Start falls back to this component's own Transform.
        /// </summary>
        [SerializeField]
        [Tooltip("Transform that will be dragged. Defaults to the Transform of this Component.")]
        private Transform _hostTransform;

        /// <summary>
        /// When true, a pinch still registers with the hand and raises the TryingToManipulate
        /// events, but the host is not moved and the highlight uses the disabled color.
        /// </summary>
        [field: SerializeField]
        public bool IsManipulationDisabled { get; private set; }
        
        [field: SerializeField]
        public bool CanBeManipulatedByBothHands { get; private set; } = true;
        /// <summary>
        /// Only RotateAboutGrabPoint gets its own branch in GrabbingUpdate; every other value
        /// follows the hand's thumb at a fixed world offset.
        /// </summary>
        public ObjectManipulator.RotateInOneHandType RotateType = ObjectManipulator.RotateInOneHandType.RotateAboutGrabPoint;
        
        /// <summary>
        /// Range limits only the inspector slider; SetCustomTuning can write values outside it.
        /// </summary>
        [SerializeField] [Range(0.01f, 0.1f)] 
        private float _onGrabFingerDistanceThreshold = BALANCED_GRAB_FINGER_DISTANCE_THRESHOLD;

        [SerializeField] [Range(0.01f, 0.1f)] 
        private float _onReleaseGrabFingerDistanceThreshold = BALANCED_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD;

        [SerializeField] [Range(0.01f, 0.1f)] 
        private float _onCollisionDistanceThreshold = BALANCED_COLLISION_DISTANCE_THRESHOLD;


        /// <summary>
        /// Each preset writes all three thresholds together, so no value from an earlier tuning is
        /// kept.
        /// </summary>
        private void SetRealisticTuning()
        {
            _onGrabFingerDistanceThreshold = REALISTIC_GRAB_FINGER_DISTANCE_THRESHOLD;
            _onReleaseGrabFingerDistanceThreshold = REALISTIC_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD;
            _onCollisionDistanceThreshold = REALISTIC_COLLISION_DISTANCE_THRESHOLD;

        }
        private void SetBalancedTuning()
        {
            _onGrabFingerDistanceThreshold = BALANCED_GRAB_FINGER_DISTANCE_THRESHOLD;
            _onReleaseGrabFingerDistanceThreshold = BALANCED_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD;
            _onCollisionDistanceThreshold = BALANCED_COLLISION_DISTANCE_THRESHOLD;
        }
        public void SetStickyTuning()
        {
            _onGrabFingerDistanceThreshold = STICKY_GRAB_FINGER_DISTANCE_THRESHOLD;
            _onReleaseGrabFingerDistanceThreshold = STICKY_RELEASE_GRAB_FINGER_DISTANCE_THRESHOLD;
            _onCollisionDistanceThreshold = STICKY_COLLISION_DISTANCE_THRESHOLD;
        }

        /// <summary>
        /// A null argument keeps the current value, so SetCustomTuning(collisionDistanceThreshold:
        /// 0.02f) changes only the sphere radius. If release is set below grab, release needs both
        /// a gap &gt;= grab and &gt; release, so it happens as soon as the gap reaches the grab
        /// value.
        /// </summary>
        public void SetCustomTuning(float? grabFingerDistanceThreshold = null, float? releaseFinderDistanceThreshold = null, float? collisionDistanceThreshold = null)
        {
            if(grabFingerDistanceThreshold != null) _onGrabFingerDistanceThreshold = (float)grabFingerDistanceThreshold;
            if(releaseFinderDistanceThreshold != null) _onReleaseGrabFingerDistanceThreshold = (float)releaseFinderDistanceThreshold;
            if(collisionDistanceThreshold != null) _onCollisionDistanceThreshold = (float)collisionDistanceThreshold;
        }
        
        [SerializeField] [Tooltip("When active, the Highlight Color will be applied to the MeshRenderer")]
        private bool visualHighlightDuringGrab = true;
        
        [SerializeField]
        private Color _highlightColor = Color.green;
        
        /// <summary>
        /// Layers 2 and 8 are inverted into the query mask, so colliders on them never count as a
        /// hit.
        /// </summary>
        [SerializeField]
        private LayerMask _ignoredLayers = 1 << 8 | 1 << 2;

        private Color DisabledColor => ColorHelper.DisabledColor;
        private Color HighlightingColor => IsManipulationDisabled ? DisabledColor : _highlightColor;

        /// <summary>
        /// Also turns highlighting back on. If Start found no MeshRenderer, the null checks still
        /// skip it.
        /// </summary>
        public void SetHighlightColor(Color newColor)
        {
            visualHighlightDuringGrab = true;
            _highlightColor = newColor;
        }
        
        public void DisableHighlightDuringGrab()
        {
            visualHighlightDuringGrab = false;
        }
        
        private MeshRenderer _meshRenderer;

        /// <summary>
        /// _backupColors is taken at the start of each grab; _originalColors is filled once in
        /// Start, with one entry per material in material order.
        /// </summary>
        private Color[] _backupColors;
        private List<Color> _originalColors = new List<Color>();
        
        private CustomHandManager _handManager;
        public bool IsBeingGrabbed => _isHandGrabbing || _areBothHandsGrabbing;
        [SerializeField]
        private bool _isHandGrabbing; 
        [SerializeField]
        private bool _areBothHandsGrabbing;

        internal Color[] OriginalColors => _originalColors.ToArray();


        /// <summary>
        /// Set during a forced end's cooldown; it stops the whole Update, so this grabber neither
        /// starts nor follows grabs while it is set.
        /// </summary>
        private bool _disableGrabbing;
        
        public CustomHandEvent GrabStarted = new CustomHandEvent();
        public CustomHandEvent GrabEnded = new CustomHandEvent();
        public CustomHandEvent TryingToManipulateStarted = new CustomHandEvent();
        public CustomHandEvent TryingToManipulateEnded = new CustomHandEvent();

        public bool IsInteractable => !IsManipulationDisabled;
        
        // Rotation and position compensation
        private CustomHand _rightHand;
        /// <summary>
        /// State for two-hand grabbing. It is set in OnGrabbingStarted, read each frame by
        /// GrabbingBothUpdate, and cleared in OnGrabbingEnded.
        /// </summary>
        private CustomHand _leftHand;
        private Transform _prevParentTransform;
        private Quaternion _middleRotPrev;
        private Transform _middlePoint2;
        private Quaternion _prevOriginalRot;
        private Quaternion _startRotationOnBothGrab;
        private Vector3 _startHandlebarOnBothGrab;
        
        
        /// <summary>
        /// Hands in the order they grabbed. Index 0 is the first hand and index 1 the second; the
        /// handlebar direction depends on this order.
        /// </summary>
        public List<CustomHand> HandsPressedArray = new List<CustomHand>();
        
        /// <summary>
        /// Minimum movement per check for this Gameobject to count as moving. If null, a default threshold is used.
        /// </summary>
        public float? MovementDeltaThreshold { get; internal set; } = null;
        
        /// <summary>
        /// Read again on every loop pass, so a change takes effect at the next yield.
        /// </summary>
        [field: SerializeField]
        public PlayerLoopTiming MovementDetectionLoopTiming { get; internal set; } = PlayerLoopTiming.PreUpdate;
        
        [field: SerializeField]
        public bool IsMoving { get; private set; }
        
        [field: SerializeField]
        public float Speed { get; private set; }

        /// <summary>
        /// GetComponentInParent also searches this object, so manipulation starts disabled unless a
        /// Step sits on this object or an ancestor.
        /// </summary>
        private void Awake()
        {
            if (!GetComponentInParent<CalriNia.Assembly.ModularSystem.Core.Step>()) 
                SetManipulationEnabledState(isEnabled: false);
        }

        /// <summary>
        /// Hand references are fetched once here, so the hand manager must already provide both
        /// hands. With highlighting off, the &amp;&amp; skips the lookup, _meshRenderer stays null
        /// and no original colors are recorded.
        /// </summary>
        private void Start()
        {
            if (_handManager == null)
                _handManager = Singleton<CustomHandManager>.Instance;
            _rightHand = _handManager.GetHandReference(Handedness.Right);
            _leftHand = _handManager.GetHandReference(Handedness.Left);
            if (_hostTransform == null)
            {
                _hostTransform = transform;
            } 
            
            // Searches the host itself first, then its children.
            if (visualHighlightDuringGrab && !_hostTransform.TryGetComponent(out _meshRenderer))
            {
                _meshRenderer = _hostTransform.GetComponentInChildren<MeshRenderer>();
                if (_meshRenderer == null)
                {
                    Debug.LogWarning($"MeshRenderer not found to change the Color on grab. Deactivating Visual Highlighting during Grab. [{_hostTransform.name}]");
                    visualHighlightDuringGrab = false;
                }
            }
            
            if (_meshRenderer != null)
                foreach (var color in _meshRenderer.materials)
                    _originalColors.Add(color.color);
            
            // Not awaited; the loop stops through the token when this object is destroyed.
            MovementDetectorAsync(this.GetCancellationTokenOnDestroy());
        }

        /// <summary>
        /// Each pass, the displacement since the last pass is compared with the threshold (1e-05 by
        /// default). Speed divides it by the time since the last pass that counted as moving. For
        /// example, after 2 s at rest, a 0.01 step gives 0.01 / 2 = 0.005. hasChanged is cleared
        /// only on passes without movement, so a pass counts as moving only if the Transform was
        /// touched and it moved far enough.
        /// </summary>
        private async Task MovementDetectorAsync(System.Threading.CancellationToken ct)
        {
            var lastTransformPos = _hostTransform.position;
            float startTime = Time.time;
            
            while (!ct.IsCancellationRequested)
            {
                await UniTask.Yield(MovementDetectionLoopTiming);
                float deltaTime = startTime;
                var deltaTransformPos = _hostTransform.position - lastTransformPos;
                double movementDeltaThreshold = MovementDeltaThreshold ?? 1e-05;
                IsMoving = _hostTransform.hasChanged && deltaTransformPos.magnitude >= movementDeltaThreshold;
                if (!IsMoving)
                {
                    _hostTransform.hasChanged = false;
                    Speed = 0;
                }
                else
                {
                    startTime = Time.time;
                    var timeDelta = startTime - deltaTime;
                    
                    Speed = deltaTransformPos.magnitude / timeDelta;
                }
                lastTransformPos = _hostTransform.position;
            }
        }

        /// <summary>
        /// Left is checked before right, and both pass the shared _isHandGrabbing flag. Once one
        /// hand holds the host, the other cannot start through this path, because a start needs the
        /// flag false. A second hand joins only through CheckIfBothHandsGrabbing. While both hands
        /// grab, the single-hand blocks are skipped, and releases are detected there too.
        /// </summary>
        private void Update()
        {
            if (_disableGrabbing) return;

            if (_leftHand.IsVisible && !_areBothHandsGrabbing)
            {
                CheckIfIsGrabbing(_leftHand, _isHandGrabbing);
                if (_isHandGrabbing)
                    GrabbingUpdate(_leftHand);
            }
            
            if (_rightHand.IsVisible && !_areBothHandsGrabbing)
            {
                CheckIfIsGrabbing(_rightHand, _isHandGrabbing);
                if (_isHandGrabbing)
                    GrabbingUpdate(_rightHand);
            }
            if (_isHandGrabbing && CanBeManipulatedByBothHands && _rightHand.IsVisible && _leftHand.IsVisible)
            {
                CheckIfBothHandsGrabbing();
                if (_areBothHandsGrabbing)
                    GrabbingBothUpdate();
            }

            // Reached when two-hand permission is switched off during a two-hand grab. The hand
            // with the later LastGrabTimestamp is released; if the times are equal, the left hand
            // is released.
            if (_isHandGrabbing && _areBothHandsGrabbing && !CanBeManipulatedByBothHands)
            {
                Debug.LogWarning("Force Ending second Two Hand Grabbing Hand!");
                var forceEndManipulationHandType = _leftHand.LastGrabTimestamp < _rightHand.LastGrabTimestamp ? Handedness.Right : Handedness.Left;
                ForceEndManipulation(forceEndManipulationHandType);
            }
        }
        
        /// <summary>
        /// Whichever hand already holds the host, the other hand is checked against
        /// _areBothHandsGrabbing. While false, that lets it start; while true, both branches run
        /// and check each hand for release.
        /// </summary>
        private void CheckIfBothHandsGrabbing()
        {
            if (_leftHand.GrabObjectTransform == _hostTransform)
            {
                CheckIfIsGrabbing(_rightHand, _areBothHandsGrabbing);
            }
            if (_rightHand.GrabObjectTransform == _hostTransform)
            {
                CheckIfIsGrabbing(_leftHand, _areBothHandsGrabbing);
            }
        }

        /// <summary>
        /// The sphere is centred between the index and thumb tips. Any collider that is the host or
        /// one of its descendants counts, since IsChildOf is also true for the transform itself.
        /// Collider types other than MeshCollider still count, but they log a warning.
        /// </summary>
        private bool DoesHitCollider(CustomHand hand, Transform hostTransform)
        {
            var hitHost = false;
            var pointToCheck = (hand.IndexTipPosition + hand.ThumbTipPosition) / 2f;
            
            var colliders = new Collider[MAX_COLLIDERS];
            var hits = Physics.OverlapSphereNonAlloc(pointToCheck, _onCollisionDistanceThreshold, colliders, ~_ignoredLayers);
            
            if (hits == 0) return false;
            for (int i = 0; i < hits; i++)
            {
                var hit = colliders[i];
                
                if(hit.GetType() == typeof(MeshCollider))
                {
                    if (hit.transform.IsChildOf(hostTransform))
                    {
                        hitHost = true;
                    }
                }
                else if (hit.transform.IsChildOf(hostTransform))
                {
                    Debug.LogWarning($"Grabbing a {hit.GetType()} which is experimental for now. Use a MeshCollider to be on the safe side..", hit.gameObject);
                    hitHost = true;
                }
            }
            return hitHost;
        }
        
        private Vector3 MakeCoordinateRelativeToCamera(Vector3 vec) => _handManager.CamTransform.InverseTransformPoint(vec);

        /// <summary>
        /// The handlebar runs from the first hand's thumb to the second, in camera space. Its
        /// start-to-now turn, applied to the start rotation, is combined with the change in the
        /// average hand rotation. At grab start both factors cancel to identity, so the host, now a
        /// child of the helper, does not jump.
        /// </summary>
        private void GrabbingBothUpdate()
        {
            if (IsManipulationDisabled)
                return;
            
            Vector3 middleHandlebar = GetHandlebarDirection(HandsPressedArray[1].ThumbTipPosition, HandsPressedArray[0].ThumbTipPosition);

            Quaternion deltaRot = Quaternion.FromToRotation(
                            _handManager.CamTransform.TransformDirection(_startHandlebarOnBothGrab), _handManager.CamTransform.TransformDirection(middleHandlebar)) * 
                            _startRotationOnBothGrab;

            Quaternion deltaRotFromSecondHand = Quaternion.Lerp(_rightHand.Rotation, _leftHand.Rotation, 0.5f);
            // The position uses the left and right thumbs directly, while the handlebar uses grab
            // order; only the midpoint depends on which hand is which.
            _middlePoint2.SetPositionAndRotation((_leftHand.ThumbTipPosition + _rightHand.ThumbTipPosition) / 2f, deltaRot * Quaternion.Inverse(_prevOriginalRot) * (deltaRotFromSecondHand * Quaternion.Inverse(_middleRotPrev)));
        }
        
        private Vector3 GetHandlebarDirection(Vector3 from, Vector3 to)
        {
            return (MakeCoordinateRelativeToCamera(from) - MakeCoordinateRelativeToCamera(to)).normalized;
        }
        
        /// <summary>
        /// Skips hands that are not grabbing or that hold another object.
        /// </summary>
        private void GrabbingUpdate(CustomHand hand)
        {
            if (IsManipulationDisabled || !hand.CanBeDetected)
                return;
            
            if (!hand.IsGrabbing || hand.GrabObjectTransform != _hostTransform) return;
            
            // The rotation is applied first; the GrabHelper, a child of the host, moves with it.
            // Shifting by thumb minus helper position then keeps the grabbed point under the
            // thumb.
            if (RotateType is ObjectManipulator.RotateInOneHandType.RotateAboutGrabPoint)
            {
                var deltaRot = hand.Rotation * hand.DeltaRotation;
                _hostTransform.rotation = deltaRot;
                _hostTransform.position += hand.ThumbTipPosition - hand.GrabPointTransform.position; 
            }

            else // Rotate-Type is 'Center'.
            {
                // The world offset stored at grab start is not rotated, so the host keeps the same
                // world offset from the thumb while its rotation follows the hand.
                var pos = hand.GrabDeltaDirection + hand.ThumbTipPosition;
                _hostTransform.position = pos;
            
                var rot = hand.Rotation * hand.DeltaRotation;
                _hostTransform.rotation = rot;
            }
        }

        /// <summary>
        /// grabbingCheck is this grabber's state for the hand's role. A start needs a closed pinch,
        /// a free hand (not grabbing, no object) and a collider hit. A release needs a hand holding
        /// this host, and a gap both not below the grab value and above the release value.
        /// </summary>
        private void CheckIfIsGrabbing(CustomHand hand, bool grabbingCheck)
        {
            if (!hand.CanBeDetected) return;

            var fingersIsDistanceLow = hand.FingersDistance < _onGrabFingerDistanceThreshold;
                
            if (fingersIsDistanceLow && !hand.IsGrabbing && !grabbingCheck && hand.GrabObjectTransform == null)
            {
                if (DoesHitCollider(hand, _hostTransform))
                    OnGrabbingStarted(hand);
            } 
            else if (hand.IsGrabbing && grabbingCheck && !fingersIsDistanceLow && hand.GrabObjectTransform == _hostTransform)
            {
                if(hand.FingersDistance > _onReleaseGrabFingerDistanceThreshold)
                {
                    OnGrabbingEnded(hand);
                }
            }
            hand.PrevFingersDistanceIsLow = fingersIsDistanceLow;
        }

        /// <summary>
        /// The hand is added to HandsPressedArray before the two-hand check, so for a second hand
        /// it sits at index 1 by the time the handlebar is computed.
        /// </summary>
        private void OnGrabbingStarted(CustomHand hand)
        {
            if (!hand.CanBeDetected) return;
            
            HandsPressedArray.Add(hand);

            if (_isHandGrabbing && CanBeManipulatedByBothHands)
            {
                _areBothHandsGrabbing = true;
            } 
            else if(_isHandGrabbing)
            {
                Debug.LogWarning("Two Hand Grabbing is disabled for this Grabber!");
                return;
            }
            
            // Colors are backed up and highlighted only for the first hand, so a second hand does
            // not save the highlight as the color to restore.
            if (visualHighlightDuringGrab && _meshRenderer != null && HandsPressedArray.Count == 1)
                BackupColors();

            _isHandGrabbing = true;

            hand.RegisterGrabbable(this, _hostTransform);

            if (!IsManipulationDisabled)
            {
                if (_areBothHandsGrabbing && CanBeManipulatedByBothHands)
                {
                    _startHandlebarOnBothGrab = GetHandlebarDirection(HandsPressedArray[1].ThumbTipPosition, HandsPressedArray[0].ThumbTipPosition);
                    _startRotationOnBothGrab = _hostTransform.rotation.normalized;
                    _middleRotPrev = Quaternion.Lerp(_rightHand.Rotation, _leftHand.Rotation, 0.5f);

                    // Assigning a parent keeps world pose, so the host stays where it is under the
                    // new helper, which starts with identity rotation.
                    _middlePoint2 = new GameObject("MiddlePoint2RotationHelper").transform;
                    _middlePoint2.transform.position = (_leftHand.ThumbTipPosition + _rightHand.ThumbTipPosition) * 0.5f;
                    // FromToRotation of a direction onto itself is identity, so this equals
                    // _startRotationOnBothGrab.
                    _prevOriginalRot = Quaternion.FromToRotation(
                        _handManager.CamTransform.TransformDirection(_startHandlebarOnBothGrab), _handManager.CamTransform.TransformDirection(_startHandlebarOnBothGrab)) * _startRotationOnBothGrab;
                    _prevParentTransform = _hostTransform.parent;
                    _hostTransform.parent = _middlePoint2;
                }
                OnGrabStarted(hand);
            }
            else
            {
                OnTryingToManipulateStarted(hand);
            }
        }

        public void DisableGrabbing(bool newState)
        {
            _disableGrabbing = newState;
        }

        /// <summary>
        /// Does nothing before Start has fetched the hands. The flag is set to whether the other
        /// hand still grabs; Both and Any clear it.
        /// </summary>
        public void ForceEndManipulation(Handedness handedness = Handedness.Both)
        {
            if (_leftHand == null && _rightHand == null) return;

            if (handedness == Handedness.None || handedness == Handedness.Other)
            {
                Debug.LogWarning($"Trying to Force End with unsupported parameter: <b>'{handedness}'</b>", gameObject);
                return;
            }

            _isHandGrabbing = handedness switch
            {
                Handedness.Left => _rightHand.IsGrabbing,
                Handedness.Right => _leftHand.IsGrabbing,
                Handedness.Both => false,
                Handedness.Any => false,
                _ => false
            };

            if(handedness is Handedness.Left or Handedness.Both or Handedness.Any)
            {
                // Only a hand whose GrabHelper lies under this host is ended. Forcing IsGrabbing
                // back to true afterward blocks that hand from starting any grab during the 2.5 s
                // cooldown. The coroutine runs on the hand manager, so disabling this component
                // does not stop it.
                if(_leftHand.GrabPointTransform != null && _leftHand.GrabPointTransform.IsChildOf(_hostTransform) && _leftHand.IsGrabbing)
                {
                    OnGrabbingEnded(_leftHand);
                    Debug.Log("<i>Force ended left Hands Grab..</i>", gameObject);
                    DisableGrabbing(true);
                    _leftHand.IsGrabbing = true;
                    Singleton<CustomHandManager>.Instance.StartCoroutine(EnableColliderAgain(_leftHand));
                }
            }

            if (handedness is Handedness.Right or Handedness.Both or Handedness.Any)
            {
                if (_rightHand.GrabPointTransform != null && _rightHand.GrabPointTransform.IsChildOf(_hostTransform) && _rightHand.IsGrabbing)
                {
                    OnGrabbingEnded(_rightHand);
                    Debug.Log("<i>Force ended right Hands Grab..</i>", gameObject);
                    DisableGrabbing(true);
                    _rightHand.IsGrabbing = true;
                    Singleton<CustomHandManager>.Instance.StartCoroutine(EnableColliderAgain(_rightHand));
                }
            }
        }

        System.Collections.IEnumerator EnableColliderAgain(CustomHand hand)
        {
            yield return new WaitForSeconds(2.5f);
            hand.IsGrabbing = false;
            DisableGrabbing(false);
        }

        /// <summary>
        /// If two hands were grabbing, the remaining hand is re-anchored: its GrabHelper, offset
        /// and delta rotation are taken from the host's current pose. Single-hand following then
        /// resumes from where the two-hand grab left the host.
        /// </summary>
        private void OnGrabbingEnded(CustomHand hand)
        {
            HandsPressedArray.Remove(hand);

            if (visualHighlightDuringGrab && _meshRenderer != null && HandsPressedArray.Count == 0)
                ResetColors();
            
            if (_areBothHandsGrabbing)
            {
                _areBothHandsGrabbing = false;
                
                var unpressedHand = hand.Handedness is Handedness.Left ? _rightHand : _leftHand;
                if (unpressedHand.GrabObjectTransform != null && !IsManipulationDisabled)
                {
                    unpressedHand.GrabPointTransform.position = unpressedHand.ThumbTipPosition;
                }
                unpressedHand.GrabDeltaDirection = _hostTransform.position - unpressedHand.ThumbTipPosition;
                unpressedHand.DeltaRotation = Quaternion.Inverse(unpressedHand.Rotation) * _hostTransform.rotation;
            }
            else
            {
                _isHandGrabbing = false;
            }
            
            hand.UnregisterGrabbable(this);

            if (!IsManipulationDisabled)
            {
                // The parent is restored before the helper is destroyed, so the host is not
                // destroyed with it. Unity's overloaded null check then treats the destroyed
                // helper as null.
                if (_middlePoint2 != null)
                {
                    _hostTransform.parent = _prevParentTransform;
                    Destroy(_middlePoint2.gameObject);
                }
                
                OnGrabEnded(hand);
            }
            else
            {
                OnTryingToManipulateEnded(hand);
            }
        }
        
        private void OnGrabStarted(CustomHand hand) => GrabStarted?.Invoke(hand);

        private void OnTryingToManipulateStarted(CustomHand hand) => TryingToManipulateStarted?.Invoke(hand);

        private void OnGrabEnded(CustomHand hand) => GrabEnded?.Invoke(hand);

        private void OnTryingToManipulateEnded(CustomHand hand) => TryingToManipulateEnded?.Invoke(hand);
        
        /// <summary>
        /// Relies on _originalColors having one entry per material. A current color equal to the
        /// highlight, disabled or wrong color is treated as leftover, and the color from Start is
        /// saved instead.
        /// </summary>
        private void BackupColors()
        {
            _backupColors = new Color[_meshRenderer.materials.Length];
            for (var i = 0; i < _meshRenderer.materials.Length; i++)
            {
                if (_meshRenderer.materials[i].color != _highlightColor && 
                    _meshRenderer.materials[i].color != DisabledColor && 
                    _meshRenderer.materials[i].color != ColorHelper.WrongColor)
                    _backupColors[i] = _meshRenderer.materials[i].color;
                else
                    _backupColors[i] = _originalColors[i];

                _meshRenderer.materials[i].color = HighlightingColor;
            }
        }

        /// <summary>
        /// Uses the backup when it holds any entry, otherwise the colors from Start.
        /// </summary>
        private void ResetColors()
        {
            for (var i = 0; i < _meshRenderer.materials.Length; i++)
                _meshRenderer.materials[i].color = _backupColors?.Any() == true ? _backupColors[i] : _originalColors[i];
        }
        
        /// <summary>
        /// Can be used to disable the Grabbers Manipulation (Grabbing State, visual Highlighting)
        /// </summary>
        public void SetManipulationEnabledState(bool isEnabled)
        {
            IsManipulationDisabled = !isEnabled;
        }
        
        public void SetTwoHandGrabbingPermission(bool newState)
        {
            CanBeManipulatedByBothHands = newState;
        }
        
        /// <summary>
        /// Unity also calls a method named Reset in the editor when the component is added or
        /// reset; either way every grab on this host is force-ended, as it is on disable.
        /// </summary>
        public void Reset() => ForceEndManipulation();
        void OnDisable() => Reset();
        
        /// <summary>
        /// Orders grabbers by Unity instance ID; a null argument throws a NullReferenceException.
        /// </summary>
        public int CompareTo(CustomGrabber customGrabber) 
            => this.GetInstanceID().CompareTo(customGrabber.GetInstanceID());
    }

    /// <summary>
    /// Per-hand state shared by all grabbers. The finger, rotation and visibility values are inputs
    /// read each frame, and GrabObjectTransform marks which host this hand holds.
    /// </summary>
    [Serializable]
    public class CustomHand
    {
        public CustomHand(Handedness handedness)
        {
            Handedness = handedness;
        }

        public event Action<CustomHand> StartedGrabbing;
        public event Action<CustomHand> EndedGrabbing;

        public float FingersDistance;
        public Vector3 IndexTipPosition = Vector3.zero, ThumbTipPosition = Vector3.zero;
        public Vector3 GrabDeltaDirection = Vector3.zero;
        public Vector3 Forward = Vector3.zero;
        public Quaternion DeltaRotation = Quaternion.identity;
        public Quaternion Rotation = Quaternion.identity;

        [field: SerializeField]
        public Handedness Handedness { get; private set; }
        [field: SerializeField]
        public bool IsVisible { get; internal set; }
        [field: SerializeField]
        public bool IsGrabbing { get; internal set; }

        public bool IsInteracting => IsGrabbing && GrabObjectTransform != null;

        public Transform GrabPointTransform;
        public bool PrevFingersDistanceIsLow;
        public Transform GrabObjectTransform;
        public List<bool> PreviousDistances = new List<bool>();
        
        public HashSet<CustomGrabber> ManipulatedGrabbables { get; private set; } = new HashSet<CustomGrabber>();

        public IMixedRealityHand MrtkHand;
        private bool _canBeDetected = true;
        public bool CanBeDetected => _canBeDetected;
        
        
        public float LastGrabTimestamp { get; private set; }

        /// <summary>
        /// Copies the set before iterating, because ForceEndManipulation ends in
        /// UnregisterGrabbable, which removes from it; changing a HashSet while enumerating it
        /// throws.
        /// </summary>
        public void SetDetectionState(bool newState)
        {
            if(newState == _canBeDetected) return;
            
            _canBeDetected = newState;
            
            if(IsGrabbing)
                foreach (var grabber in new List<CustomGrabber>(ManipulatedGrabbables))
                    grabber.ForceEndManipulation(Handedness);
        }

        /// <summary>
        /// The GrabHelper is placed at the thumb and parented to the host, so it moves with the
        /// object. The offset and the delta rotation, inverse(Rotation) * host rotation, make
        /// Rotation * DeltaRotation reproduce the host's rotation at grab start.
        /// </summary>
        internal void RegisterGrabbable(CustomGrabber grabber, Transform hostTransform)
        {
            if (!_canBeDetected) return;

            CustomHandManager.SetPointerEnabledState(false, Handedness);
            
            
            IsGrabbing = true;

            GrabObjectTransform = hostTransform;
            GrabPointTransform = new GameObject("GrabHelper").transform;
            GrabPointTransform.position = ThumbTipPosition;
            GrabPointTransform.parent = hostTransform;
            GrabDeltaDirection = hostTransform.position - ThumbTipPosition;
            DeltaRotation = Quaternion.Inverse(Rotation) * hostTransform.rotation;

            ManipulatedGrabbables.Add(grabber);
            OnStartedGrabbing(this);
        }

        private void OnStartedGrabbing(CustomHand customHand)
        {
            LastGrabTimestamp = Time.time;
            StartedGrabbing?.Invoke(customHand);
        }

        /// <summary>
        /// The helper is destroyed only if IsGrabbing is set, but EndedGrabbing fires and the
        /// pointer is re-enabled on every call.
        /// </summary>
        internal void UnregisterGrabbable(CustomGrabber grabber)
        {
            if (IsGrabbing)
            {
                IsGrabbing = false;
                GrabObjectTransform = null;
                UnityEngine.Object.Destroy(GrabPointTransform.gameObject);
            }
            ManipulatedGrabbables.Remove(grabber);
            OnEndedGrabbing(this);
            
            CustomHandManager.SetPointerEnabledState(true, Handedness);
        }
        
        private void OnEndedGrabbing(CustomHand customHand)
        {
            EndedGrabbing?.Invoke(customHand);
        }
    }
}
