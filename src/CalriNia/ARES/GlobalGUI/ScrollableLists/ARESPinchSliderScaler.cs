/*
 * Sizes a pinch slider to its own RectTransform for either list orientation. ScaleObject reads the
 * rect size and derives from it the track size and the slider's start and end distances. It then
 * copies the rect size to the background, places the thumb and reapplies the slider value. Finally
 * it matches the disabled-look track and thumb to the live ones. SetEnableState switches between
 * the live slider and the disabled-look objects.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

/// <summary>
/// Contains methods for updating the scale of the custom slider and scrollbar graphics of the scrollable list.
/// </summary>
namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    [RequireComponent(typeof(RectTransform))]
    public class ARESPinchSliderScaler : MonoBehaviour
    {
        public PinchSlider Slider;

        public RectTransform Background;

        public RectTransform SliderTrack;

        public Transform ThumbRoot;

        public RectTransform DisableSliderTrack;

        public Transform DisableThumbRoot;

        [Tooltip(
            "Vertical height of slider relative to scrollview rect. If value=1, means slider height will be stretched to the height of scrollview.")]
        public float PaddingRatio = 0.9f;

        public float SliderTrackThickness = 5f;

        private RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Example, vertical: sizeDelta (20, 200), PaddingRatio 0.9 and slider local scale y 1 give
        /// a 5 by 180 track and distances from +90 to -90, so the slider runs top to bottom.
        /// Horizontal runs from -x to +x and turns the thumb 90 degrees.
        /// </summary>
        public void ScaleObject(ScrollableListOrientation orientation)
        {
            Vector2 sliderSize = Vector2.one;
            Vector2 scale = rectTransform.sizeDelta;

            switch (orientation)
            {
                case ScrollableListOrientation.Vertical:
                    sliderSize = new Vector2(SliderTrackThickness, PaddingRatio * scale.y);

                    // Dividing by the slider's local scale turns the half length in rect units
                    // into the slider's own local distance.
                    float halfSliderPosY = PaddingRatio * (0.5f * scale.y) / Slider.transform.localScale.y;
                    ThumbRoot.localRotation = Quaternion.Euler(Vector3.zero);

                    Slider.CurrentSliderAxis = SliderAxis.YAxis;
                    Slider.SliderStartDistance = halfSliderPosY;
                    Slider.SliderEndDistance = -halfSliderPosY;
                    break;


                case ScrollableListOrientation.Horizontal:
                    sliderSize = new Vector2(PaddingRatio * scale.x, SliderTrackThickness);

                    float halfSliderPosX = PaddingRatio * (0.5f * scale.x) / Slider.transform.localScale.x;
                    ThumbRoot.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));

                    Slider.CurrentSliderAxis = SliderAxis.XAxis;
                    Slider.SliderStartDistance = -halfSliderPosX;
                    Slider.SliderEndDistance = halfSliderPosX;
                    break;
            }

            Background.sizeDelta = scale;
            SliderTrack.sizeDelta = sliderSize;

            Vector3 pos = ThumbRoot.position;
            float supposedPosition = Slider.SliderStartDistance;
            ThumbRoot.position = new Vector3(pos.x, supposedPosition, pos.z);

            // Reassigning the value runs it through the slider's setter so the thumb is placed on
            // the new track; a negative value is reset to 0.
            if (Slider.SliderValue >= 0)
            {
                Slider.SliderValue = Slider.SliderValue;
            }
            else
            {
                Slider.SliderValue = 0;
            }

            UpdateDisableUi();
        }

        private void UpdateDisableUi()
        {
            // Needs a MeshRenderer somewhere under ThumbRoot; the pose of that renderer's object,
            // not ThumbRoot's, is copied to the disabled thumb.
            GameObject thumbObject = ThumbRoot.GetComponentInChildren<MeshRenderer>().gameObject;

            if (DisableThumbRoot != null)
            {
                DisableThumbRoot.position = thumbObject.transform.position;
                DisableThumbRoot.rotation = thumbObject.transform.rotation;
            }

            if (DisableSliderTrack != null)
            {
                DisableSliderTrack.sizeDelta = SliderTrack.sizeDelta;
            }
        }

        /// <summary>
        /// Both disabled-look objects must be assigned here; they are shown exactly when the live
        /// slider is hidden.
        /// </summary>
        public void SetEnableState(bool isEnable)
        {
            Slider.gameObject.SetActive(isEnable);
            DisableThumbRoot.gameObject.SetActive(!isEnable);
            DisableSliderTrack.gameObject.SetActive(!isEnable);
        }
    }
}
