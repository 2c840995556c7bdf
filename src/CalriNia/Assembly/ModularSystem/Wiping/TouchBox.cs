/*
 * Checks every frame whether any tracked joint of a visible left or right hand lies inside this
 * box's collider bounds. When a touch begins it fades a visual box in and raises TouchStarted, and
 * when the touch ends it fades the box out. Awake collects both hands and the material's colour
 * first. Init must then supply the index and the joint flags, because Update tests no joints until
 * those flags have been turned into a list. ResetBox clears the state and stops a running fade so
 * the box can be initialized again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.ModularSystem.Wiping
{
    public class TouchBox : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// A flag set of the joints that count as touch points; Init converts it into the list
        /// Update walks.
        /// </summary>
        [field: SerializeField, EnumFlags]
        internal HandJoint HandJoints { get; private set; }

        [field: SerializeField]
        public int Index { get; private set; }

        [field: SerializeField]
        public bool IsTouched { get; private set; }

        [field: SerializeField]
        public bool IsRegistered { get; set; }
        [field: SerializeField]
        public bool IsInitialized { get; set; }

        /// <summary>
        /// The hand whose joint last entered the bounds. It keeps this value after the touch ends
        /// and is cleared only by ResetBox.
        /// </summary>
        internal Handedness CurrentHandedness { get; private set; }

        /// <summary>
        /// Becomes true when the fade-in tween completes; HideVisualBoxAsync waits on it.
        /// </summary>
        [field: SerializeField]
        public bool IsVisualized { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Is invoked when either one of this box's joints touched the created boxCollider.<br/>
        /// Provides this boxCollider.
        /// </summary>
        public event Action<TouchBox> TouchStarted;

        #endregion

        #region References

        [SerializeField]
        private BoxCollider _collider;
        [SerializeField]
        TweenProperties _fadeInProperties = new (0.25f, Ease.InOutSine);
        [SerializeField]
        TweenProperties _fadeOutProperties = new (0.75f, Ease.InOutSine);
        [SerializeField]
        private MeshRenderer _visualBoxRenderer;

        /// <summary>
        /// The current fade, kept so a new fade-in or ResetBox can kill it before it finishes.
        /// </summary>
        private Tweener _tween;
        /// <summary>
        /// Captured before Init makes the material transparent, so the fade-in can return to the
        /// original alpha.
        /// </summary>
        private Color _baseColor;
        private float _defaultAlpha;
        private List<Microsoft.MixedReality.Toolkit.Utilities.TrackedHandJoint> _trackedHandJoints;

        [SerializeField]
        CustomHand[] _hands;

        #endregion

        #region Unity Functions

        private void Awake()
        {
            // Uses the first CustomHandManager found in the scene. The left hand goes at index 0
            // and the right at index 1, which is the order Update checks them in.
            var customHandManager = FindObjectOfType<CustomHandManager>();
            _hands = new[] { customHandManager.GetHandReference(Handedness.Left), customHandManager.GetHandReference(Handedness.Right) };

            _baseColor = _visualBoxRenderer.material.color;
            _defaultAlpha = _baseColor.a;
        }

        #endregion

        internal void Init(int index, HandJoint handJoints)
        {
            Index = index;

            HandJoints = handJoints;
            _trackedHandJoints = HandJoints.GetTrackedHandJoints();

            IsTouched = false;
            IsRegistered = false;

            // The box starts invisible; ShowVisualBox later tweens the alpha back to
            // _defaultAlpha.
            _visualBoxRenderer.material.color = _baseColor.SetAlpha(0f);

            IsInitialized = true;
        }

        private void Update()
        {
            var isBoxTouched = false;

            // The first joint found inside the bounds ends both loops. If both hands touch at
            // once, the left hand becomes CurrentHandedness.
            foreach (var hand in _hands)
            {
                // Check if either the right or left hand is in the Camera's (= user's) viewport bounds
                if (!hand.IsVisible || _trackedHandJoints == null || !_trackedHandJoints.Any())
                {
                    continue;
                }

                foreach (var handJoint in _trackedHandJoints)
                {
                    MixedRealityPose jointPose = default;

                    // A joint the hand cannot report is skipped, not treated as lying outside the
                    // box.
                    if (!hand.MrtkHand.TryGetJoint(handJoint, out jointPose))
                    {
                        continue;
                    }

                    // check if any of the hand's touchPoints overlapped with one of this object's boundaries
                    isBoxTouched = _collider.bounds.Contains(jointPose.Position);

                    // Each joint's result overwrites isBoxTouched. A miss leaves it false and
                    // moves on, and a hit breaks out with true.
                    if (!isBoxTouched)
                    {
                        continue;
                    }

                    CurrentHandedness = hand.Handedness;

                    break;
                }

                if (isBoxTouched)
                {
                    break;
                }
            }

            // check if the value changed only then do a switch
            if (isBoxTouched == IsTouched)
            {
                return;
            }

            // Example: a joint enters while IsTouched is false, so OnTouchStarted runs once. While
            // it stays inside, the values match and Update returns early. When it leaves,
            // OnTouchEnded runs once.
            IsTouched = isBoxTouched;

            if (IsTouched)
            {
                OnTouchStarted();
            }
            else
            {
                OnTouchEnded();
            }
        }

        private void OnTouchStarted()
        {
            ShowVisualBox();

            TouchStarted?.Invoke(this);
        }

        private void OnTouchEnded()
        {
            HideVisualBoxAsync();
        }

        #region Visualization

        private void ShowVisualBox()
        {
            // Kills a fade-out that is still running, so that two tweens never drive the colour at
            // the same time.
            if (_tween != null && _tween.IsActive()) _tween.Kill();
            // Fades to _defaultAlpha over the fade-in duration (0.25 s by default). Only when this
            // tween completes does IsVisualized become true.
            _tween = _visualBoxRenderer.material.DOColor(_baseColor.SetAlpha(_defaultAlpha), _fadeInProperties.Duration)
                                                .SetEase(_fadeInProperties.Ease).OnComplete(() => { IsVisualized = true; });
        }
        /// <summary>
        /// Fire-and-forget. If the touch ends before the fade-in has finished, the method waits for
        /// it, and only on that path is IsVisualized cleared before fading out.
        /// </summary>
        async void HideVisualBoxAsync()
        {
            // Ensure that this GameObject doesn't vanish before it has been fully visualized
            if (!IsVisualized)
            {
                await UniTask.WaitUntil(() => IsVisualized);
                IsVisualized = false;
            }

            // Stored in _tween so that a new touch can kill this fade-out.
            _tween = _visualBoxRenderer.material.DOColor(_baseColor.SetAlpha(0f), _fadeOutProperties.Duration)
                                                .SetEase(_fadeOutProperties.Ease);
        }

        #endregion

        #region Registration

        /// <summary>
        /// Disables the generation for this box. So you should now only use this touchBox as a normal collider.
        /// </summary>
        internal void Register()
        {
            IsRegistered = true;
        }

        #endregion
        

        /// <summary>
        /// Returns the box to its uninitialized state. The material colour is left as it is, and
        /// the next Init sets its alpha to 0 again.
        /// </summary>
        public void ResetBox()
        {
            IsInitialized = false;
            IsRegistered = false;
            IsTouched = false;
            CurrentHandedness = Handedness.None;
            if (_tween != null && DOTween.IsTweening(_tween))
            {
                Debug.LogWarning("Deleting running Tween..", gameObject);
                _tween.Kill();
            }
            IsVisualized = false;
        }
    }
}
