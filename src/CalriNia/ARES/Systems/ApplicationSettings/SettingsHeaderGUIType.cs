/*
 * Shows a section heading through the SettingsUiLabel that Initialize fetches. Value reads the
 * label's current text. Writing Value only accepts a LocalizedString and ignores anything else.
 * This type never invokes Action.
 */
using System;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsHeaderGUIType : SettingsValueGUIType
	{
		private SettingsUiLabel _label;

		public override CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider.SettingsValueTypes SettingType => CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider.SettingsValueTypes.HEADER;

		public override object Value
		{
			get => GetValue();
			set => SetValue(value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		private void SetValue(object text)
		{
			if (text is LocalizedString locaIdText)
			{
				_label.SetLabelText(locaIdText);
			}
		}

		private string GetValue()
		{
			return _label.GetLabelText();
		}

		public override void Initialize()
		{
			_label = GetComponent<SettingsUiLabel>();
		}
	}
}
