/*
 * One row of a multi-toggle: a text label showing the key, a checkmark toggle and an MRTK
 * Interactable for enabling input. Initialize must run before the other methods, because they use
 * the components it looks up. UpdateToggle sets the state from code, while SetValue receives
 * toggle changes and raises OnChange with the key and new state only when the state actually
 * differs.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.Toggles;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsMultiToggleSubItem : MonoBehaviour
	{
		private Interactable _interactable;

		private CheckmarkToggle _toggle;

		private TMP_Text _text;

		private string _key;

		private bool _value;

		public EventHandler<KeyValuePair<string, bool>> OnChange;

		public void SetKey(string key)
		{
			_text.text = key;
			_key = key;
		}

		public void SetInteractionState(bool value)
		{
			_interactable.IsEnabled = value;
		}

		public void Initialize()
		{
			// Inactive children are included, so the lookup also works while parts of the row are
			// hidden.
			_interactable = GetComponentInChildren<Interactable>(true);
			_toggle = GetComponentInChildren<CheckmarkToggle>(true);
			_text = GetComponentInChildren<TMP_Text>(true);
			
			// The toggle reports user changes back into SetValue.
			_toggle.Initialize(SetValue);
		}

		public void UpdateToggle(bool value)
		{
			// _value is set before the toggle, so if the toggle reports this change back through
			// SetValue, the equality check keeps it from raising OnChange.
			_value = value;
			_toggle.SetValue(value);
		}

		public void SetValue(object sender, bool value)
		{
			// Repeated reports of the same state are dropped, so listeners only see real changes.
			if (value == _value) return;
			
			_value = value;
			OnChange?.Invoke(this, new KeyValuePair<string, bool>(_key, _value));
		}
	}
}
