/*
 * Carries one settings tab's data: the category name used to load its settings, the localized
 * title, the tab icon, and whether the tab is open.
 */
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsHeaderStruct
	{
		// MUST BE ACCORDING TO APPLICATION SETTING!!!and backend!!!
		public string HeaderName;

		public LocalizedString LocaID;

		public Texture2D IconTexture;

		public bool isCurrentlyOpened;

		public SettingsHeaderStruct(string name, LocalizedString id, Texture2D icon, bool opened)
		{
			HeaderName      = name;
			LocaID          = id;
			IconTexture     = icon;
			isCurrentlyOpened = opened;
		}
	}
}
