/*
 * Ties an integer setting to a TextMeshPro input field. Initialize subscribes the string overload
 * to the field's edits. Text that parses as an int is stored, written back and reported through
 * Action. Other text is ignored and the last valid value is kept.
 */
using System;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using TMPro;
using UnityEngine.Events;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsIntGUIType : SettingsValueGUIType
	{
		public TMP_InputField InputReceiver;
		public int            _currentContent;

		public override SettingsValueTypes SettingType => SettingsValueTypes.INT;

		public override object Value
		{ 
			get => GetValue();
			set => SetValue((int)value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		public void SetValue(int value, bool invokeAction = true)
		{
			_currentContent                     = value;
			// SetTextWithoutNotify rewrites the field without raising onValueChanged, so this does
			// not loop back into the string handler.
			InputReceiver.SetTextWithoutNotify(value.ToString());
			
			if (invokeAction)
			{
				Action?.Invoke(Category, Key, value, value.GetType());
			}
		}

		private void SetValue(string value)
		{
			if (int.TryParse(value, out var num))
			{
				SetValue(num);
			}
		}

		private int GetValue()
		{
			return _currentContent;
		}

		public override void Initialize()
		{
			InputReceiver.onValueChanged.AddListener(SetValue);
		}

		public override void SetTypeInteractable(bool value)
		{
			InputReceiver.transform.parent.gameObject.SetActive(value);
		}
	}
}
