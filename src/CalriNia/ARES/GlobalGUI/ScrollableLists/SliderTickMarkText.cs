using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;
using CalriNia.ARES.GlobalGUI.Slider;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Labels each tick mark of the pinch slider with an integer centred on zero and maps slider
    /// steps back to those integers. CalriNiaSlider and ARESPinchSliderScaler must sit on the same
    /// GameObject.
    /// </summary>
    public class SliderTickMarkText : MonoBehaviour
    {
        private CalriNiaSlider _calriNiaSlider;

        private CalriNiaSlider Slider
        {
            get
            {
                return _calriNiaSlider ?? (_calriNiaSlider = GetComponent<CalriNiaSlider>());
            }
        }

        private ARESPinchSliderScaler _aresPinchSlider;

        private ARESPinchSliderScaler AresPinchSlider
        {
            get
            {
                return _aresPinchSlider ?? (_aresPinchSlider = GetComponent<ARESPinchSliderScaler>());
            }
        }


        /// <summary>
        /// A list the aggregates the values that should be displayed on the slider tickmark.
        /// </summary>
        private List<float> _tickMarkTextValues = new List<float>();

        void Start()
        {
            // The value list is filled only here, once, because each call to the builder appends
            // to it.
            IEnumerable<string> tickmarkTextValues = CreateCenteredNumericalTickmarkLabel().Select((curValue) => curValue.ToString());

            AddTickMarkTexts(tickmarkTextValues.ToList());
        }

        /// <summary>
        /// Adds the tickmark text to each tickmark.
        /// </summary>
        /// <param name="tickMarkTexts"> A list that contains the tick mark texts </param>
        private void AddTickMarkTexts(List<string> tickMarkTexts)
        {
            Transform tickMarkContainer = AresPinchSlider.Slider.TickMarks.transform;
            for (int i = 0; i < tickMarkContainer.childCount; i++)
            {
                // Every tick mark child needs a TMP_Text. The list needs at least as many entries
                // as there are tick marks.
                tickMarkContainer.GetChild(i).GetComponentInChildren<TMP_Text>().text = tickMarkTexts[i];
            }
        }

        /// <summary>
        /// Creates an sequence of numbers that centers around zero.
        /// </summary>
        /// <returns> A  list of numbers that centers around zero. </returns>
        private List<float> CreateCenteredNumericalTickmarkLabel()
        {
            Transform tickMarkContainer = AresPinchSlider.Slider.TickMarks.transform;
            int count = tickMarkContainer.childCount;
            // With 5 tick marks, middle is 3 and the values are -2, -1, 0, 1, 2. With 4 tick
            // marks, middle is 2 and the values are -2, -1, 0, 1, so even counts lean negative.
            int middle = Mathf.CeilToInt(count / 2.0f);

            for (int i = 0; i < tickMarkContainer.childCount; i++)
            {
                int value = (middle + i) - count;

                _tickMarkTextValues.Add(value);
            }

            return _tickMarkTextValues;
        }

        /// <summary>
        /// Gets the tickmark value at the current index.
        /// </summary>
        /// <returns> A Number floating point number. </returns>
        public float GetTickMarkValueAtCurrentIndex()
        {
            // Before Start runs the list is empty, and any index throws. CurrentStep must stay
            // below the tick mark count.
            return _tickMarkTextValues[Slider.CurrentStep];
        }

        /// <summary>
        /// Gets the tickmark value at the given index.
        /// </summary>
        /// <returns> A Number floating point number. </returns>
        public float GetTickMarkValueAtIndex(int index)
        {
            return _tickMarkTextValues[index];
        }
    }
}
