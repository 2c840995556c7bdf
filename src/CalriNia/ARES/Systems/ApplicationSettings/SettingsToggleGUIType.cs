/*
 * A single on/off toggle that keeps SettingsBoolGUIType's behavior and only reports its type as
 * SingularToggle.
 */
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsToggleGUIType : SettingsBoolGUIType
	{
		public override SettingsValueTypes SettingType => SettingsValueTypes.SingularToggle;
	}
}
