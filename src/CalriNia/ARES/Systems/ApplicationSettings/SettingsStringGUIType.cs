/*
 * Edits a string setting with an input field for editing and a text label for read-only display.
 * Initialize must run first: it finds both components and hooks the field's end-of-edit event to
 * SetValue, so a committed edit updates both views and raises Action. SetTypeInteractable shows
 * one view's parent and hides the other's.
 */
using System;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsStringGUIType : SettingsValueGUIType
	{
		private TMP_InputField _inputField;
		private TMP_Text _text;
		

		public override SettingsValueTypes SettingType => SettingsValueTypes.String;

		public override object Value
		{
			get => GetValue();
			// A non-string value makes this cast throw.
			set => SetValue((string)value);
		}

		public string _currentContent = string.Empty;


		public override Action<string, string, object, Type> Action { get; set; }

		private void SetValue(string value)
		{
			_currentContent = value;
			_inputField.text = _currentContent;
			_text.text = _currentContent;
			// Raised for assigned values as well as edits committed in the field.
			Action?.Invoke(Category, Key, _currentContent, typeof(string));
		}

		private string GetValue()
		{
			return _currentContent;
		}

		public override void Initialize()
		{
			_inputField = GetComponentInChildren<TMP_InputField>(true);
			_inputField.onEndEdit.AddListener(SetValue);
			_text = GetComponentInChildren<TMP_Text>(true);
		}

		public override void SetTypeInteractable(bool value)
		{
			// The parents are switched rather than the components, so each view's whole container
			// is shown or hidden.
			_inputField.transform.parent.gameObject.SetActive(value);
			_text.transform.parent.gameObject.SetActive(!value);
		}
	}
}
