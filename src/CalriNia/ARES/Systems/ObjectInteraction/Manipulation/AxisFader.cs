/*
 * Animates an axis handle's colour and scale in response to hover, grab and enable events from the
 * sibling Moveable. Awake wires the Moveable's six events to handlers that drive a four-value
 * State machine: Idle to Hovered to Pressed and back, with Disabled set from outside. Every change
 * goes through SetState, which cancels any running fade and starts UpdateFade. UpdateFade reads
 * its targets from the AxisFaderProfile asset and blends all renderers and the local scale toward
 * them over the profile's fade time.
 */
using System;
using System.Collections;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Moveable is required because FetchComponents looks it up with GetComponent and Awake then
    /// subscribes to its events without a null check.
    /// </summary>
    [RequireComponent(typeof(Moveable))]
    internal class AxisFader : MonoBehaviour
    {
        [SerializeField]
        private Moveable _moveable;

        [SerializeField]
        private AxisFaderProfile _axisFaderProfile;

        [SerializeField]
        private MeshRenderer[] renderers;

        /// <summary>
        /// Serialized under a Debug header so the current state shows in the Inspector; OnEnable
        /// keeps Disabled but turns any other value into Idle.
        /// </summary>
        [SerializeField]
        [Header("Debug")]
        private State _state;

        private Color currentColor;

        /// <summary>
        /// Setting false always goes to Idle, even from Hovered or Pressed, and either setter
        /// restarts the fade.
        /// </summary>
        public bool IsDisabled
        {
            get => _state == State.Disabled;
            set => SetState(value ? State.Disabled : State.Idle);
        }

        private void Awake()
        {
            FetchComponents();

            // Removing each listener before adding it keeps a handler from being registered twice
            // on the same Moveable.
            _moveable.OnManipulationStarted.RemoveListener(OnManipulationStart);
            _moveable.OnManipulationEnded.RemoveListener(OnManipulationEnd);
            _moveable.OnHoverEntered.RemoveListener(OnFocusEnter);
            _moveable.OnHoverExited.RemoveListener(OnFocusExit);
            _moveable.OnEnabledEvent.RemoveListener(OnEnabledEvent);
            _moveable.OnDisabledEvent.RemoveListener(OnDisabledEvent);

            _moveable.OnManipulationStarted.AddListener(OnManipulationStart);
            _moveable.OnManipulationEnded.AddListener(OnManipulationEnd);
            _moveable.OnHoverEntered.AddListener(OnFocusEnter);
            _moveable.OnHoverExited.AddListener(OnFocusExit);
            _moveable.OnEnabledEvent.AddListener(OnEnabledEvent);
            _moveable.OnDisabledEvent.AddListener(OnDisabledEvent);
        }

        private void OnEnable()
        {
            // Re-runs the fade for the current state when the component is enabled, so the visuals
            // match it; Hovered and Pressed fall back to Idle.
            SetState(_state == State.Disabled ? State.Disabled : State.Idle);
        }

        private void OnDestroy()
        {
            _moveable.OnManipulationStarted.RemoveListener(OnManipulationStart);
            _moveable.OnManipulationEnded.RemoveListener(OnManipulationEnd);
            _moveable.OnHoverEntered.RemoveListener(OnFocusEnter);
            _moveable.OnHoverExited.RemoveListener(OnFocusExit);
            _moveable.OnEnabledEvent.RemoveListener(OnEnabledEvent);
            _moveable.OnDisabledEvent.RemoveListener(OnDisabledEvent);
        }

        private void OnFocusEnter(ManipulationEventData eventData)
        {
            // Hover only counts from Idle, so hovering a Disabled or Pressed handle changes
            // nothing.
            if (_state == State.Idle)
            {
                SetState(State.Hovered);
            }
        }

        private void OnFocusExit(ManipulationEventData eventData)
        {
            if (_state == State.Hovered)
            {
                SetState(State.Idle);
            }
        }

        private void OnManipulationStart(ManipulationEventData eventData)
        {
            // A grab promotes only a hovered handle; a grab without a prior hover enter leaves the
            // state as it is.
            if (_state == State.Hovered)
            {
                SetState(State.Pressed);
            }
        }

        private void OnManipulationEnd(ManipulationEventData eventData)
        {
            // Ending a grab returns to Hovered, not Idle; the later hover exit then takes it to
            // Idle.
            if (_state == State.Pressed)
            {
                SetState(State.Hovered);
            }
        }

        private void OnEnabledEvent()
        {
            IsDisabled = false;
        }

        private void OnDisabledEvent()
        {
            IsDisabled = true;
        }

        [ContextMenu("FetchComponents")]
        private void FetchComponents()
        {
            // Renderers and Moveable assigned in the Inspector are kept; only empty slots are
            // filled, with inactive children included in the renderer search.
            if (renderers == null || renderers.Length == 0)
            {
                renderers = GetComponentsInChildren<MeshRenderer>(true);
            }

            if (!_moveable)
            {
                _moveable = GetComponent<Moveable>();
            }
        }

        private void SetState(State value)
        {
            _state = value;

            // Stopping the previous fade first means the new one starts from whatever colour and
            // scale the old one had reached midway.
            StopAllCoroutines();
            // Coroutines cannot start on an inactive object, so a state set while inactive is only
            // stored and is applied by OnEnable.
            if (enabled && gameObject.activeInHierarchy) StartCoroutine(UpdateFade());
        }

        /// <summary>
        /// Yield until it faded in
        /// </summary>
        private IEnumerator UpdateFade()
        {
            if (renderers.Length == 0)
            {
                yield break;
            }

            // Only the first renderer's colour is sampled as the common start; every renderer is
            // then driven to the same blended colour.
            var startColor = renderers[0].material.color;
            var startScale = transform.localScale;
            // Idle and Disabled keep this unit scale; Hovered and Pressed both use HoverScale.
            var targetScale = Vector3.one;
            Color targetColor;

            switch (_state)
            {
                case State.Idle:
                    targetColor = _axisFaderProfile.NormalColor;
                    break;
                case State.Hovered:
                    targetColor = _axisFaderProfile.HoverColor;
                    targetScale = _axisFaderProfile.HoverScale;
                    break;
                case State.Pressed:
                    targetColor = _axisFaderProfile.PressColor;
                    targetScale = _axisFaderProfile.HoverScale;
                    break;
                case State.Disabled:
                    targetColor = _axisFaderProfile.DisabledColor;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            float timePassed = 0;

            while (timePassed < _axisFaderProfile.FadeDuration)
            {
                // Elapsed time becomes 0..1 progress and is stretched by Curve.Duration() before
                // sampling; e.g. FadeDuration 0.3 with 0.15 s passed gives progress 0.5. With a
                // FadeDuration of zero or less the loop body never runs.
                float time = timePassed / _axisFaderProfile.FadeDuration * _axisFaderProfile.Curve.Duration();
                float value = _axisFaderProfile.Curve.Evaluate(time);

                foreach (MeshRenderer meshRenderer in renderers)
                {
                    meshRenderer.material.color = Color.Lerp(startColor, targetColor, value);
                }

                transform.localScale = Vector3.Lerp(startScale, targetScale, value);

                timePassed += Time.deltaTime;
                yield return null;
            }
        }

        internal enum State
        {
            Idle,
            Hovered,
            Pressed,
            Disabled
        }
    }
}
