/*
 * Edits a RangeFloat setting with an MRTK pinch slider and three labels for minimum, current and
 * maximum. Assigning Value stores the range, rounds the labels and places the slider at the
 * value's fraction of the range, without raising Action. Initialize must be called to hook the
 * slider; slider moves then map back into the range, update the value label and raise Action.
 */
using System;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using TypeUtils = CalriNia.VeldeLin.Utilities.TypeUtils;


namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsRangeFloatGUIType : SettingsValueGUIType
	{
		[SerializeField] private TypeUtils.RangeFloat _currentValue = TypeUtils.RangeFloat.ZeroToOne;
		public TMP_Text MinValueText;
		public TMP_Text ValueText;
		public TMP_Text MaxValueText;
		public PinchSlider PinchSlider;


		public override SettingsValueTypes SettingType => SettingsValueTypes.Range;

		public override object Value
		{
			get => GetValue();
			set => SetValue(value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		private void SetValue(object value)
		{
			_currentValue = (TypeUtils.RangeFloat)value;
			SetSlider(_currentValue);
		}

		private void SetSlider(TypeUtils.RangeFloat range)
		{
			// Rounds to two decimals: 0.456 becomes 45.6, then 46, then 0.46.
			MinValueText.text = (Mathf.Round(range.Min * 100f) / 100f).ToString();
			ValueText.text = (Mathf.Round(range.Value * 100f) / 100f).ToString();
			MaxValueText.text = (Mathf.Round(range.Max * 100f) / 100f).ToString();

			var rangeDif = range.Max - range.Min;
			// This is the offset from Min; dividing it by the width below gives the slider
			// fraction. Example: Min 0, Max 10, Value 2.5 gives 2.5 / 10 = 0.25.
			var valuePerc = (range.Value - range.Min);

			// A zero width would divide by zero, and a fraction above 1 means Value lies above
			// Max; either case logs a warning and leaves the slider where it was.
			if (rangeDif == 0.0f
			    || valuePerc / rangeDif > 1.0f)
			{
				Debug.LogWarning("RangeFloat is not set correctly: " + gameObject.name, this);
				return;
			}
			
			var value = valuePerc / rangeDif;
			PinchSlider.SliderValue = value;
		}

		private object GetValue()
		{
			return _currentValue;
		}

		public override void Initialize()
		{
			PinchSlider.OnValueUpdated.AddListener(UpdatePinchSlider);
		}

		private void UpdatePinchSlider(SliderEventData eventData)
		{
			UpdateValue(eventData.NewValue);
		}

		private void UpdateValue(float value)
		{
			var rangeDif = _currentValue.Max - _currentValue.Min;
			// Inverse of SetSlider's mapping: with Min 0 and Max 10, a slider value of 0.25 gives
			// 0.25 * 10 + 0 = 2.5.
			float newVal = value * rangeDif + _currentValue.Min;

			// An unchanged value neither touches the label nor raises Action.
			if (_currentValue.Value != newVal)
			{
				_currentValue.Value = newVal;
				ValueText.text = (Mathf.Round(_currentValue.Value * 100f) / 100f).ToString();

				Action?.Invoke(Category, Key, _currentValue, _currentValue.GetType());
			}
		}
	}
}
