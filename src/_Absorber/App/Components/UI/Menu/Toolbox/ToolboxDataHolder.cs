/*
 * Holds the toolbox's handle and the unit count chosen on a pinch slider, mapping the slider value
 * onto the inspector-set minimum and maximum and showing the result in a text label.
 */
using _Absorber.App.Visual.Abstractions;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Toolbox
{
    public class ToolboxDataHolder : SerializedMonoBehaviour
    {
        /// <summary>
        /// The number of units currently set from the toolbox slider.
        /// </summary>
        public int NumberOfUnits { get; private set; } = 1;

        [SerializeField] private int maxNumberOfUnits = 10;
        [SerializeField]  private int minNumberOfUnits = 1;
        [SerializeField] private PinchSlider unitNumberSlider = null;
        [SerializeField] private TMP_Text unitNumberSliderValue = null;

        public IGenericHandle ToolboxHandle { get; private set; }

        private void Awake()
        {
            if (ToolboxHandle == null)
            {
                ToolboxHandle = GetComponentInChildren<IGenericHandle>();
            }

            // The label is written on every slider update, so it must be assigned whenever the
            // slider is.
            if (unitNumberSlider != null)
            {
                unitNumberSlider.OnValueUpdated.AddListener(UpdateNumberOfUnits);
            }
        }

        /// <summary>
        /// Linear map from slider value to units, rounded to the nearest integer. With min 1 and
        /// max 10, a value of 0 gives 1, 1 gives 10, and 0.25 gives 9 * 0.25 + 1 = 3.25, so 3.
        /// </summary>
        private void UpdateNumberOfUnits(SliderEventData eventData)
        {
            NumberOfUnits = Mathf.RoundToInt((maxNumberOfUnits - minNumberOfUnits ) * eventData.NewValue + minNumberOfUnits);
            unitNumberSliderValue.text = NumberOfUnits.ToString();
        }
    }
}
