/*
 * Shows scan progress on top of a detected reference image and reports when it has been looked at
 * long enough. Once a target is found, Update casts a ray from the main camera's forward
 * direction. Hitting this object starts an animation, a sound and a timer, and leaving it stops
 * them; pointer focus events do the same. ScanningStateChanged reports each start and stop.
 * VisualizationFinished is raised when the timer runs out without interruption. While a target is
 * set, the visualizer also follows its pose every frame.
 */
using System;
using System.Collections;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Raycast;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Shows a visual feedback on top of a reference image while it is being detected.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(BoxCollider))]
    [Serializable]
    public class TrackingProgressVisualizer: CalriNiaGUIElement, ITrackingProgressVisualizer
    {
        /// <summary>
        /// Hashed once so the animator parameter is not looked up by string on every call.
        /// </summary>
        private static readonly int _scanning = Animator.StringToHash("Scanning");

        [Header("Animation")]
        [SerializeField]
        [Tooltip("The animator to be controlled by the script")]
        private Animator _animator;

        /// <summary>
        /// Duration of one scan in seconds. It sets both the timer deadline and the animator speed.
        /// </summary>
        [SerializeField] 
        [Tooltip("The time the animation takes to complete")] 
        public float AnimationTime = 1.4f;
        [Tooltip("Ad the clip of the animation to correctly calculate the speed of the animator")]
        [SerializeField]
        private AnimationClip _animationClip;

        public event EventHandler<EventArgs> VisualizationFinished;
        public event Action<bool> ScanningStateChanged;

        private bool _isVisualizationInProgress;
        private float _animationTimeStamp;
        private bool _animationComplete;
        private bool _animationInterrupted;

        private AudioSource _animationAudioSource;

        private bool _isFocused;
        private Coroutine _timerCoroutine;
        private Transform _imageTarget;
        private Collider _collider;

        /// <inheritdoc cref="ITrackingProgressVisualizer.IsVisualizationInProgress"/>
        public bool IsVisualizationInProgress => _isVisualizationInProgress;
        public ICalriNiaRayCast RayCast { get; set; }
        private void Awake()
        {
            _animationAudioSource = GetComponent<AudioSource>();
            _collider = GetComponent<Collider>();
            // Disabled until a target is found, so the ray cannot hit this object before then.
            _collider.enabled = false;
            // Stretches the clip to fit AnimationTime. For example, a 2.8 s clip with
            // AnimationTime 1.4 plays at speed 2.
            _animator.speed = _animationClip.length/AnimationTime;
        }

        public void ImageTargetFound(Transform imageTargetTransform)
        {
            _collider.enabled = true;
            SetImageTargetTransform(imageTargetTransform.position,imageTargetTransform.rotation.eulerAngles,imageTargetTransform.lossyScale);
            // Once set, Update follows this transform every frame. ImageTargetLost only disables
            // the collider and leaves the target set.
            _imageTarget = imageTargetTransform;
        }
        /// <summary>
        /// The scale is a world scale, applied through SetWorldScale.
        /// </summary>
        public void SetImageTargetTransform(Vector3 position, Vector3 eulerRotation,Vector3 scale)
        {
            transform.position = position;
            transform.rotation = Quaternion.Euler(eulerRotation);
            SetWorldScale(scale);
        }

        private void SetWorldScale(Vector3 scale)
        {
            if (transform.parent != null)
            {
                // Divides out the parent's world scale. For example, a world scale of 0.2 under a
                // parent of scale 2 gives a local scale of 0.1.
                transform.localScale = new Vector3(
                    scale.x/transform.parent.lossyScale.x,
                    scale.y/transform.parent.lossyScale.y,
                    scale.z/transform.parent.lossyScale.z);
            }
            else
            {
                transform.localScale = scale;
            }
        }

        public void DisableCollider()
        {
            _collider.enabled = false;
        }


        public void ImageTargetLost()
        {
            _collider.enabled = false;
        }

        /// <inheritdoc cref="CalriNiaGUIElement.OnFocusEnter"/>
        public override void OnFocusEnter(FocusEventData eventData)
        {
            base.OnFocusEnter(eventData);
            StartAnimation();
        }

        /// <inheritdoc cref="CalriNiaGUIElement.OnFocusExit"/>
        public override void OnFocusExit(FocusEventData eventData)
        {
            base.OnFocusExit(eventData);
            StopAnimation();
        }
        
        private void Update()
        {
            CheckForFocusWithRay();
        }

        private void CheckForFocusWithRay()
        {
            // Before any target is found there is nothing to follow or focus.
            if (!_imageTarget) return;
            
            var ray = new Ray(CameraCache.Main.transform.position, CameraCache.Main.transform.forward);

            // The hit counts only if it is this GameObject within 100 units. _isFocused makes only
            // transitions start or stop the animation.
            if (RayCast.RayCast(ray, 100, out var rayCastHit) && gameObject == rayCastHit.HitObject.gameObject)
            {
                if (!_isFocused)
                {
                    _isFocused = true;
                    StartAnimation();
                }
            }
            else
            {
                if (_isFocused)
                {
                    _isFocused = false;
                    StopAnimation();
                }
            }
            
            transform.position = _imageTarget.transform.position;
            SetWorldScale(_imageTarget.lossyScale);
            transform.rotation = _imageTarget.rotation;
        }
        
        private void StartAnimation()
        {
            // Deadline for the timer. For example, starting at Time.time 10 with AnimationTime 1.4
            // ends at 11.4.
            _animationTimeStamp = Time.time + AnimationTime;
                _animationComplete = false;
                _animationInterrupted = false;
                _isVisualizationInProgress = true;
                if (_animator != null)
                {
                    _animator.SetBool(_scanning,true);
                }

                if (_animationAudioSource != null && _animationAudioSource.isPlaying==false)
                {
                    _animationAudioSource.Play();
                }

                _timerCoroutine = StartCoroutine(TimerCoroutine());
                ScanningStateChanged?.Invoke(true);
        }
        
        private void StopAnimation()
        {
            // Listeners hear the stop first, before the timer, animator and audio are reset.
            ScanningStateChanged?.Invoke(false);
            if (_timerCoroutine != null)
            {
                StopCoroutine(_timerCoroutine);
                _timerCoroutine = null;
            }
            // Also set when the timer itself ends, but completion was recorded just before that,
            // so it survives.
            _animationInterrupted = true;
            if (_animator != null)
            {
                _animator.SetBool(_scanning,false);
            }

            if (_animationAudioSource != null && _animationAudioSource.isPlaying)
            {
                _animationAudioSource.Stop();
            }
            _isVisualizationInProgress = false;
        }
        
        
        private IEnumerator TimerCoroutine()
        {
            // Polls once per frame until the deadline.
            while (Time.time < _animationTimeStamp)
            {
                yield return null;
            }
            
            if (!_animationInterrupted)
            {
                _animationComplete = true;
            }
            // Cleared before StopAnimation so that StopAnimation does not try to stop the
            // coroutine that is still running.
            _timerCoroutine = null;
            StopAnimation();
            RaiseVisulizationFinishedEvent();
        }

        /// <summary>
        /// Indicates the finish of the visualization process.
        /// </summary>
        private void RaiseVisulizationFinishedEvent()
        {
            // Only an uninterrupted run raises the event. Resetting the flag means each completed
            // run raises it once.
            if(!_animationComplete)
                return;
            
            var eventArgs = new EventArgs();
            VisualizationFinished?.Invoke(this, eventArgs);
            _animationComplete = false;
        }
    }
}
