/*
 * Passes pinch slider changes into the IScrollbar on the same object. In relative mode the
 * slider's 0 to 1 value becomes -1 to 1. In absolute mode it passes through unchanged, and values
 * set without the change event flow back into the slider through OnScrollValueSet.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    [RequireComponent(typeof(IScrollbar))]
    public class SliderToScrollbarWrapper : MonoBehaviour
    {
        private IScrollbar _scrollBar;

        [SerializeField]
        private bool _isAbsolute;

        [SerializeField]
        private PinchSlider _pinchSlider;
        
        private bool IsAbsoluteScrollbar()
        {
            return _isAbsolute;
        }

        private void Awake()
        {
            _scrollBar = GetComponent<IScrollbar>();

            // The reverse channel is subscribed only in absolute mode, which matches the
            // unsubscribe in OnDestroy.
            if (IsAbsoluteScrollbar())
            {
                _scrollBar.OnScrollValueSet += OnScrollValueSet;
            }
        }

        private void OnDestroy()
        {
            if (IsAbsoluteScrollbar())
            {
                _scrollBar.OnScrollValueSet -= OnScrollValueSet;
            }
        }


        public void UpdateSliderEventData(SliderEventData data)
        {
            // No scroll event is raised for a slider update that leaves the value unchanged.
            if (data.NewValue == data.OldValue)
            {
                return;
            }

            if (IsAbsoluteScrollbar())
            {
                UpdateAbsoluteValue(data.NewValue);
            }
            else
            {
                UpdateRelativeValue(data.NewValue);
            }
        }


        public void UpdateRelativeValue(float value)
        {
            // Maps 0 to -1, 0.5 to 0 and 0.75 to 0.5.
            value = (value - 0.5f) * 2f;
            _scrollBar.SetScrollValue(value);
        }

        public void UpdateAbsoluteValue(float value)
        {
            _scrollBar.SetScrollValue(value);
        }

        private void OnScrollValueSet(object sender, ScrollConcreteValueEventArgs args)
        {
            // Moves the slider to whatever value the scrollbar was given without raising its
            // change event.
            _pinchSlider.SliderValue = args.ScrollValue;
        }
    }
}
