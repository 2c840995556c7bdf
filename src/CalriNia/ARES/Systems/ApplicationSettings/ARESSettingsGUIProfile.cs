/*
 * Holds the prefabs and layout references used to build a settings screen, and maps each settings
 * value type to the GUI element that edits it. The map is built from the serialized list on first
 * read and then reused, so later changes to that list are not seen. The type parameter ties the
 * profile to one mediator type through the settings row prefab that subclasses supply.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	[CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Application Settings/Application Settings GUI Profile",
	                 fileName = "ApplicationSettingsGUIProfile",
	                 order = 2)]
	public abstract class ARESSettingsGUIProfile<T> : BaseCalnoDexGUIProfile where T : BaseCalriNiaGUIMediator
	{
		/// <summary>
		/// Stays null until the first read of SettingValueHandler.
		/// </summary>
		private Dictionary<SettingsValueTypes, SettingsValueGUIType> _settingValueHandler;

		public float ConfigTabHeaderDepth = 7;
		public GameObject ConfigTabHeader;

		[SerializeField] private List<SettingsValueGUIType> _settingValueGUITypes = new List<SettingsValueGUIType>();
		[Tooltip("Script with attached prefab that contains HorizontalLayoutGroup and UI elements added at runtime as a child")]
		public SettingsUiRect SettingItemContainer;
		public SettingsUiRect SettingItemContainerForToolCustomization;
		public GameObject SettingsLabelPrefab;
		public GameObject ConfigPage;


		public abstract SettingsGUIBehaviour<T> SettingBasePrefab { get; }

		/// <summary>
		/// Each read goes through DefineHandler, but only the first read builds the dictionary.
		/// </summary>
		public Dictionary<SettingsValueTypes, SettingsValueGUIType> SettingValueHandler => DefineHandler();
		
		private Dictionary<SettingsValueTypes, SettingsValueGUIType> DefineHandler()
		{
			if (_settingValueHandler == null)
			{
				_settingValueHandler = new Dictionary<SettingsValueTypes, SettingsValueGUIType>();
				foreach (var gui in _settingValueGUITypes)
				{
					// A repeated SettingType is logged, and the later list entry replaces the
					// earlier one.
					if (_settingValueHandler.ContainsKey(gui.SettingType))
					{
						Debug.LogWarning($"Duplicated GUISettingType values (GUISettingType: {gui.SettingType}) in {name}", this);
					}
					_settingValueHandler[gui.SettingType] = gui;
				}
			}

			return _settingValueHandler;
		}
	}
}
