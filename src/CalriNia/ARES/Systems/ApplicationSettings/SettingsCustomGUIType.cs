/*
 * Holds a string setting that has no bound widget. Setting Value stores the string and reports it
 * through Action with the type string.
 */
using System;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsCustomGUIType : SettingsValueGUIType
	{
		private string _value;

		public override SettingsValueTypes SettingType => SettingsValueTypes.CUSTOM;

		public override object Value
		{
			get => GetValue();
			set => SetValue(this, (string)value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		public override void Initialize()
		{
			_value = (string)Value;
		}

		public void SetValue(object sender, string value)
		{
			_value = value;

			// When no handler is set, the value is still stored but nothing is reported.
			if (Action != null)
			{
				Action?.Invoke(Category, Key, _value, typeof(string));
			}
		}

		private string GetValue()
		{
			return _value;
		}
	}
}
