// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.PinchSlider: a 0..1 slider; the value follows a grabbing pointer's movement along
// the slider axis and each change raises OnValueUpdated.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class PinchSlider : MonoBehaviour, IMixedRealityPointerHandler, IMixedRealityFocusHandler, IMixedRealityTouchHandler
    {
        [SerializeField]
        private GameObject thumbRoot = null;

        [SerializeField]
        [Range(0, 1)]
        private float sliderValue = 0.5f;

        [SerializeField]
        private SliderAxis sliderAxis = SliderAxis.XAxis;

        [SerializeField]
        private float sliderStartDistance = -.5f;

        [SerializeField]
        private float sliderEndDistance = .5f;

        [SerializeField]
        private Transform tickMarks = null;

        [SerializeField]
        private bool useSliderStepDivisions;

        [SerializeField]
        private int sliderStepDivisions = 1;

        public SliderEvent OnValueUpdated = new SliderEvent();

        public SliderEvent OnInteractionStarted = new SliderEvent();

        public SliderEvent OnInteractionEnded = new SliderEvent();

        public SliderEvent OnHoverEntered = new SliderEvent();

        public SliderEvent OnHoverExited = new SliderEvent();

        private IMixedRealityPointer activePointer;
        private Vector3 startPointerPosition;
        private float startSliderValue;

        public GameObject ThumbRoot
        {
            get => thumbRoot;
            set
            {
                thumbRoot = value;
                UpdateUI();
            }
        }

        public float SliderValue
        {
            get => sliderValue;
            set
            {
                float old = sliderValue;
                float clamped = Mathf.Clamp01(value);
                if (useSliderStepDivisions && sliderStepDivisions > 0)
                {
                    clamped = Mathf.Round(clamped * sliderStepDivisions) / sliderStepDivisions;
                }

                sliderValue = clamped;
                UpdateUI();
                if (old != clamped)
                {
                    OnValueUpdated.Invoke(new SliderEventData(old, clamped, activePointer, this));
                }
            }
        }

        public SliderAxis CurrentSliderAxis
        {
            get => sliderAxis;
            set
            {
                sliderAxis = value;
                UpdateUI();
            }
        }

        public float SliderStartDistance
        {
            get => sliderStartDistance;
            set
            {
                sliderStartDistance = value;
                UpdateUI();
            }
        }

        public float SliderEndDistance
        {
            get => sliderEndDistance;
            set
            {
                sliderEndDistance = value;
                UpdateUI();
            }
        }

        public Transform TickMarks
        {
            get => tickMarks;
            set => tickMarks = value;
        }

        public bool UseSliderStepDivisions
        {
            get => useSliderStepDivisions;
            set => useSliderStepDivisions = value;
        }

        public int SliderStepDivisions
        {
            get => sliderStepDivisions;
            set => sliderStepDivisions = value;
        }

        public Vector3 SliderStartPosition => transform.TransformPoint(LocalAxis * sliderStartDistance);

        public Vector3 SliderEndPosition => transform.TransformPoint(LocalAxis * sliderEndDistance);

        public Vector3 SliderTrackDirection => SliderEndPosition - SliderStartPosition;

        private Vector3 LocalAxis
        {
            get
            {
                switch (sliderAxis)
                {
                    case SliderAxis.YAxis: return Vector3.up;
                    case SliderAxis.ZAxis: return Vector3.forward;
                    default: return Vector3.right;
                }
            }
        }

        protected virtual void Start()
        {
            UpdateUI();
            OnValueUpdated.Invoke(new SliderEventData(sliderValue, sliderValue, null, this));
        }

        private void UpdateUI()
        {
            if (thumbRoot != null)
            {
                thumbRoot.transform.position = Vector3.Lerp(SliderStartPosition, SliderEndPosition, sliderValue);
            }
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (activePointer != null || eventData?.Pointer == null)
            {
                return;
            }

            activePointer = eventData.Pointer;
            startPointerPosition = activePointer.Position;
            startSliderValue = sliderValue;
            OnInteractionStarted.Invoke(new SliderEventData(sliderValue, sliderValue, activePointer, this));
            eventData.Use();
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            if (eventData?.Pointer == null || eventData.Pointer != activePointer)
            {
                return;
            }

            Vector3 track = SliderTrackDirection;
            float lengthSquared = track.sqrMagnitude;
            if (lengthSquared > 0f)
            {
                Vector3 delta = activePointer.Position - startPointerPosition;
                SliderValue = startSliderValue + Vector3.Dot(delta, track) / lengthSquared;
            }

            eventData.Use();
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            if (eventData?.Pointer == null || eventData.Pointer != activePointer)
            {
                return;
            }

            IMixedRealityPointer pointer = activePointer;
            activePointer = null;
            OnInteractionEnded.Invoke(new SliderEventData(startSliderValue, sliderValue, pointer, this));
            eventData.Use();
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        public void OnFocusEnter(FocusEventData eventData)
        {
            OnHoverEntered.Invoke(new SliderEventData(sliderValue, sliderValue, eventData?.Pointer, this));
        }

        public void OnFocusExit(FocusEventData eventData)
        {
            OnHoverExited.Invoke(new SliderEventData(sliderValue, sliderValue, eventData?.Pointer, this));
        }

        /// <summary>
        /// The touch handlers do nothing here, so touching the slider never changes its value;
        /// MRTK's PinchSlider, when set as touchable, moves the thumb to the touched point.
        /// </summary>
        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
        }

        public void OnTouchUpdated(HandTrackingInputEventData eventData)
        {
        }
    }
}
