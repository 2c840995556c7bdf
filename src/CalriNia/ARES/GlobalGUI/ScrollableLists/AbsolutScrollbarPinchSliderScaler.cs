/*
 * Resizes a pinch-slider scrollbar to a requested size and orientation. The background is narrowed
 * across the bar by WidthRatio, and the track is shortened along the bar by PaddingRatio. The
 * slider's start and end distances are moved to the ends of that shortened track. The rect is then
 * set to the full size, and the slider value is applied again so the thumb fits the new range.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    [RequireComponent(typeof(RectTransform))]
    public class AbsolutScrollbarPinchSliderScaler : MonoBehaviour,
        IScrollbarScalableObject
    {
        private RectTransform rectTransform => transform as RectTransform;
        public PinchSlider Slider;
        public Transform Background;
        public Transform SliderTrack;

        /// <summary>
        /// Fraction of the cross-bar size given to the background; with 0.8 and a vertical size of
        /// 20x100, the background is 16 wide and 100 tall.
        /// </summary>
        public float WidthRatio = .8f;

        /// <summary>
        /// Fraction of the bar's length given to the track and to the slider's travel range.
        /// </summary>
        public float PaddingRatio = .9f;

        public void ScaleObject(Vector2 scale, ScrollableListOrientation orientation)
        {
            Vector3 newBackgroundScale = Vector3.one;
            Vector3 newSliderScale = Vector3.one;

            switch (orientation)
            {
                case ScrollableListOrientation.Vertical:
                    newBackgroundScale = new Vector3(WidthRatio * scale.x, scale.y, Background.localScale.z);
                    newSliderScale = new Vector3(SliderTrack.localScale.x, PaddingRatio * scale.y, SliderTrack.localScale.z);
                    // Half the padded length, divided by the slider's own Y scale so the distance
                    // is in the slider's local units. For example, scale.y 100, PaddingRatio 0.9
                    // and slider scale.y 2 give 0.9*50/2 = 22.5, so the slider runs from +22.5 to
                    // -22.5.
                    var positionY = PaddingRatio * (0.5f * scale.y) / Slider.transform.localScale.y;
                    Slider.SliderStartDistance = positionY;
                    Slider.SliderEndDistance = -positionY;
                    break;
                case ScrollableListOrientation.Horizontal:
                    newBackgroundScale = new Vector3(scale.x, WidthRatio * scale.y, Background.localScale.z);
                    newSliderScale = new Vector3(PaddingRatio * scale.x, SliderTrack.localScale.y, SliderTrack.localScale.z);
                    var positionX = PaddingRatio * (0.5f * scale.x) / Slider.transform.localScale.x;
                    // The horizontal case starts at the negative end, the reverse of the vertical
                    // case.
                    Slider.SliderStartDistance = -positionX;
                    Slider.SliderEndDistance = positionX;
                    break;
            }

            Background.localScale = newBackgroundScale;
            SliderTrack.localScale = newSliderScale;

            rectTransform.sizeDelta = scale;

            // Assigning the current value again passes it through the property setter once more,
            // so it is re-applied against the changed start and end distances; a negative value is
            // replaced by 0.
            if (Slider.SliderValue >= 0)
            {
                Slider.SliderValue = Slider.SliderValue;
                return;
            }
            Slider.SliderValue = 0;
        }
    }
}
