/*
 * Wraps an MRTK PinchSlider, optionally snapping its 0..1 value to evenly spaced steps and drawing
 * one tick mark per step. Initialize stores the parameters, rebuilds the ticks and subscribes to
 * the pinch slider's start, end and value events. Each event is forwarded both to the callbacks in
 * CalriNiaSliderParamters and to the UnityEvents here. When steps are used, a value change is
 * snapped first and is reported only if the snapped value differs from the old one.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using PinchSlider = Microsoft.MixedReality.Toolkit.UI.PinchSlider;

namespace CalriNia.ARES.GlobalGUI.Slider
{
    public class CalriNiaSlider : CalriNiaGUIElement
    {
        [SerializeField] private PinchSlider _pinchSlider;
        [SerializeField] private GameObject _tickMarkPrefab;
        [SerializeField] private ARESPinchSliderScaler _pinchSliderScaler;
        [SerializeField] private CalriNiaSliderParamters _paramters;
        [SerializeField] private bool _initializeManually;
        public UnityEvent OnStartedInteraction;
        public UnityEvent OnEndedInteraction;
        public UnityEvent<float> OnValueChanged;

        public float SliderValue
        {
            get { return _pinchSlider.SliderValue; }
            set { _pinchSlider.SliderValue = value; }
        }

        public bool UseSteps
        {
            get
            {
                // Fewer than two steps cannot span the 0..1 range, so a StepCount of 0 or 1 means
                // the slider is continuous.
                return _paramters.StepCount >= 2;
            }
        }

        public int CurrentStep
        {
            get
            {
                // Without steps, the index is taken on a fallback grid of 10 positions (factor
                // 1/9). With StepCount 5 the factor is 0.25, so a value of 0.6 gives 0.6 / 0.25 =
                // 2.4, which rounds to step 2.
                float stepCount = UseSteps ? _paramters.StepCount : 10;
                float factor = 1.0f / (stepCount - 1.0f);
                
                return RoundToStep(_pinchSlider.SliderValue, factor);
            }
        }

        public float StepwiseValue
        {
            get
            {
                // Uses the same grid as CurrentStep but returns the snapped value, so 0.6 on a
                // 5-step slider gives 0.5.
                float stepCount = UseSteps ? _paramters.StepCount : 10;
                float factor = 1.0f / (stepCount - 1.0f);
                
                return RoundToMultiple(_pinchSlider.SliderValue, factor);
            }

        }

        void Start()
        {
            // When the flag is set, the slider sets itself up from its serialized parameters;
            // otherwise a caller must run Initialize before any events are forwarded.
            if(_initializeManually)
                Initialize(_paramters);
        }


        public void Initialize(CalriNiaSliderParamters paramters)

        {
            // Falls back to a PinchSlider on the same GameObject when none is assigned.
            if (!_pinchSlider)
                _pinchSlider = GetComponent<PinchSlider>();
            
            _paramters = paramters;
            UpdateSteps();
            // Listeners are added on every call, so each extra Initialize call adds another
            // forwarding of every event.
            _pinchSlider.OnInteractionStarted.AddListener(OnPinchBeginInteraction);
            _pinchSlider.OnInteractionEnded.AddListener(OnPinchEndInteraction);
            _pinchSlider.OnValueUpdated.AddListener(OnPinchValueUpdate);
        }

        public void SetEnableState(bool isEnable)
        {
            // Silently resets the value to 0 before passing the state to the scaler.
            SetValueWithoutNotify(0f);
            _pinchSliderScaler.SetEnableState(isEnable);
        }

        public void SetValueWithoutNotify(float value)
        {
            // Removing the listener while writing keeps the write from running OnPinchValueUpdate
            // and its callbacks; the value is clamped to 0..1.
            _pinchSlider.OnValueUpdated.RemoveListener(OnPinchValueUpdate);
            _pinchSlider.SliderValue = Mathf.Clamp(value, 0, 1);
            _pinchSlider.OnValueUpdated.AddListener(OnPinchValueUpdate);
        }

        private void OnPinchEndInteraction(SliderEventData sliderEventData)
        {
            _paramters.OnEndDrag?.Invoke(sliderEventData);
            OnEndedInteraction?.Invoke();
        }

        private void OnPinchBeginInteraction(SliderEventData sliderEventData)
        {
            _paramters.OnBeginDrag?.Invoke(sliderEventData);
            OnStartedInteraction?.Invoke();
        }

        private void OnPinchValueUpdate(SliderEventData sliderEventData)
        {
            // OldValue is read before snapping, so the comparison below is made against the value
            // before this drag update.
            var oldValue = sliderEventData.OldValue;

            // Snaps silently, so listeners only ever receive step values.
            if (UseSteps)
            {
                SetValueWithoutNotify(StepwiseValue);
            }

            // A drag that snaps back to the same step reports nothing. On a 5-step slider, moving
            // from 0.5 to 0.55 snaps to 0.5 and returns here.
            if (Mathf.Approximately(oldValue, _pinchSlider.SliderValue))
            {
                return;
            }

            _paramters.OnValueChanged?.Invoke(_pinchSlider.SliderValue);
            OnValueChanged?.Invoke(_pinchSlider.SliderValue);
        }
        
        private static float RoundToMultiple(float value, float factor)
        {
            return (float)(Mathf.Round(value / factor) * factor);
        }
        
        private static int RoundToStep(float value, float factor)
        {
            return Mathf.RoundToInt(value / factor);
        }
        
        [ContextMenu("UpdateSteps")]
        void UpdateSteps()
        {
            // Removes earlier tick marks so repeated calls do not stack them. In play mode Destroy is deferred,
            // so the old ticks stay until the end of the frame.
            for (int i = _pinchSlider.TickMarks.transform.childCount - 1; i >= 0; i--)
            {
                GameObject child = _pinchSlider.TickMarks.transform.GetChild(i).gameObject;
                if (Application.isPlaying)
                    Destroy(child);
                else
                    DestroyImmediate(child);
            }

            if (!UseSteps)
            {
                return;
            }


            var startPosition = _pinchSlider.SliderStartDistance;
            var endPosition = _pinchSlider.SliderEndDistance;

            // Ticks are laid out along local x between the slider's start and end distances. With
            // StepCount 3 the lerp factors are 0, 0.5 and 1.
            float factor = 1.0f / (_paramters.StepCount - 1f);
            for (int i = 0; i < _paramters.StepCount; i++)
            {
                float lerpFactor = Mathf.Clamp(factor * i, 0, 1);
                float value = Mathf.Lerp(startPosition, endPosition, lerpFactor);
                Vector3 position = new Vector3(value, 0, 0);

                var tickMarkObject = Instantiate(_tickMarkPrefab, _pinchSlider.TickMarks.transform);
                tickMarkObject.transform.localPosition = position;
                tickMarkObject.SetActive(true);
            }
        }

        /// <summary>
        /// Toggles the PinchSlider component itself; the value and tick marks are left as they are.
        /// </summary>
        public void SetInteractable(bool canExplode)
        {
            _pinchSlider.enabled = canExplode;
        }
    }

    [Serializable]
    public class CalriNiaSliderParamters
    {
        [Tooltip("Amount of steps to use if smaller than 2 no steps will be used")]
        public int StepCount;
        
        public Action<SliderEventData> OnBeginDrag = null;
        public Action<SliderEventData> OnEndDrag = null;
        public Action<float> OnValueChanged = null;
    }
}
