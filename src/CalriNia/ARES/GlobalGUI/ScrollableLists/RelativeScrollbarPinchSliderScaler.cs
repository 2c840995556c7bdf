/*
 * Scales a scrollbar's background, slider travel and item grid to a given size for either
 * orientation; ScaleObject is the IScrollbarScalableObject entry that Scrollbar.ScaleScrollbar
 * calls on its children. The slider travels evenly about its centre, and each grid cell gets an
 * equal share of the padded length.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

/// <summary>
/// Contains methods for updating the scale of the custom slider and scrollbar graphics of the scrollable list.
/// </summary>
namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public class RelativeScrollbarPinchSliderScaler : MonoBehaviour, IScrollbarScalableObject
    {
        public PinchSlider Slider;

        public GridObjectCollection Collection;

        public Transform Background;

        public float WidthRatio = 0.8f;

        public float PaddingRatio = 0.8f;

        /// <summary>
        /// Exposes Behaviour.enabled to the interface under the same name.
        /// </summary>
        bool IScrollbarScalableObject.enabled => base.enabled;

        private RectTransform rectTransform => transform as RectTransform;

        public void ScaleObject(Vector2 scale, ScrollableListOrientation orientation)
        {
            float halfSliderPositionOffset;
            Vector3 newBgScale = Vector3.one;

            // One child of the collection is not counted as a row; rows must be at least 1 for the
            // cell size to be finite.
            int rows = Collection.transform.childCount - 1;

            switch (orientation)
            {
                case ScrollableListOrientation.Vertical:
                    newBgScale = new Vector3(WidthRatio * scale.x, scale.y, Background.localScale.z);

                    //calculate offset positions
                    halfSliderPositionOffset = PaddingRatio * (0.5f * scale.y) / Slider.transform.localScale.y;
                    Slider.SliderStartDistance = -halfSliderPositionOffset;
                    Slider.SliderEndDistance = halfSliderPositionOffset;

                    //subtract cell padding of item collection
                    Collection.CellHeight = PaddingRatio * scale.y / rows / Slider.transform.localScale.y;
                    Collection.UpdateCollection();
                    break;

                case ScrollableListOrientation.Horizontal:
                    newBgScale = new Vector3(scale.x, WidthRatio * scale.y, Background.localScale.z);

                    halfSliderPositionOffset = PaddingRatio * (0.5f * scale.x) / Slider.transform.localScale.x;

                    Slider.SliderStartDistance = -halfSliderPositionOffset;
                    Slider.SliderEndDistance = halfSliderPositionOffset;
                    Collection.CellWidth = PaddingRatio * scale.x / rows / Slider.transform.localScale.x;
                    Collection.UpdateCollection();
                    break;
            }

            // The background keeps its own depth; only x and y take the new size, and WidthRatio
            // narrows the cross axis.
            Background.localScale = newBgScale;
            rectTransform.sizeDelta = scale;
        }
    }
}
