/*
 * Binds a boolean setting to a checkmark toggle. Initialize must run first: it hands SetValue to
 * the toggle as its callback and caches the Interactable used for enabling. Every change, whether
 * from the toggle, the Value setter or SetValueExternally, updates the field and the checkmark,
 * then reports category, key, value and bool type through Action.
 */
using System;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsBoolGUIType : SettingsValueGUIType
	{
		[SerializeField]
		private bool _toggle;

		[SerializeField]
		private CheckmarkToggle _checkmarkToggle;
		
		private Interactable _buttonInteractable;
		public event EventHandler<bool> onToggled;

		public override SettingsValueTypes SettingType => SettingsValueTypes.BOOL;

		public override object Value
		{
			get => GetValue();
			set => SetValue(this, (bool)value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		/// <summary>
		/// Lets other code set the state directly; pass false for invokeAction to update the
		/// display without reporting the change.
		/// </summary>
		public void SetValueExternally(bool value, bool invokeAction = true)
		{
			_toggle = value;
			_checkmarkToggle.SetValue(value);
			
			if (invokeAction)
			{
				Action?.Invoke(Category, Key, _toggle, _toggle.GetType());
			}

		}

		public void SetValue(object sender, bool value)
		{
			_toggle = value;
			_checkmarkToggle.SetValue(value);
			Action?.Invoke(Category, Key, _toggle, _toggle.GetType());
		}

		private bool GetValue()
		{
			return _toggle;
		}

		public override void Initialize()
		{
			onToggled = SetValue;
			_checkmarkToggle = GetComponentInChildren<CheckmarkToggle>();
			_checkmarkToggle.Initialize(onToggled);
			_buttonInteractable = GetComponent<Interactable>();
		}

		public override void SetTypeInteractable(bool value)
		{
			_buttonInteractable.IsEnabled = value;
		}
	}
}
