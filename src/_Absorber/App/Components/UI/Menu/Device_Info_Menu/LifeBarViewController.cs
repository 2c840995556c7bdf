/*
 * Places the lifeSlider object along this transform's local x axis between a start and an end
 * distance, at the fraction given by sliderValue, and exposes the slider's label text. Only the
 * SliderValue setter and UpdateUI move the slider; changing the distances or end positions takes
 * effect at the next UpdateUI.
 */
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Device_Info_Menu
{
    public class LifeBarViewController : MonoBehaviour
    {
        [SerializeField]
        private GameObject lifeSlider;

        [SerializeField]
        private TextMeshPro lifeSliderLabel;

        public GameObject LifeSlider { get => lifeSlider; set => lifeSlider = value; }

        public string MainLabelText
        {
            get => lifeSliderLabel != null ? lifeSliderLabel.text : null;
            set
            {
                if (!lifeSliderLabel)
                    return;
                lifeSliderLabel.text = value;
            }
        }

        /// <summary>
        /// Range limits the inspector only; the SliderValue setter takes any value, so numbers
        /// outside 0 to 1 put the slider beyond either end.
        /// </summary>
        [Range(0, 1f)]
        [SerializeField]
        private float sliderValue = .5f;
        [SerializeField]
        private float sliderStartDistance = -.5f;
        [SerializeField]
        private float sliderEndDistance = .5f;

        public float SliderValue
        {
            get
            {
                return sliderValue;
            }
            set
            {
                sliderValue = value;
                UpdateUI();
            }
        }

        public float SliderStartDistance
        {
            get { return sliderStartDistance; }
            set { sliderStartDistance = value; }
        }

        public float SliderEndDistance
        {
            get { return sliderEndDistance; }
            set { sliderEndDistance = value; }
        }

        /// <summary>
        /// World space start position of the slider class
        /// </summary>
        public Vector3 SliderStartPosition
        {
            get { return base.transform.TransformPoint(GetSliderAxis() * sliderStartDistance); }
            // Projects the local form of the point onto the x axis, so any offset along local y or
            // z is dropped.
            set { sliderStartDistance = Vector3.Dot(base.transform.InverseTransformPoint(value), GetSliderAxis()); }
        }
        /// <summary>
        /// World space end position of the slider class
        /// </summary>
        public Vector3 SliderEndPosition
        {
            get { return base.transform.TransformPoint(GetSliderAxis() * sliderEndDistance); }
            set { sliderEndDistance = Vector3.Dot(base.transform.InverseTransformPoint(value), GetSliderAxis()); }
        }

        private Vector3 GetSliderAxis() => Vector3.right;

        /// <summary>
        /// World space direction from start to end positions of the slider.
        /// </summary>
        public Vector3 SliderTrackDirection
        {
            get { return (SliderEndPosition - SliderStartPosition); }
        }

        public void UpdateUI()
        {
            // E.g. distances -0.5 and 0.5 with a value of 0.75 put the slider at local x 0.25,
            // converted to world space through the transform.
            Vector3 newPosition = SliderStartPosition + SliderTrackDirection * sliderValue;
            // lifeSlider must be assigned before SliderValue is set.
            lifeSlider.transform.position = newPosition;
        }
    }
}
