/*
 * Drives an enumeration setting through a canvas dropdown. Initialize fills the dropdown from the
 * DropDownEnum items, registers the selection callback, selects the starting index through Value
 * and caches the Interactable used for enabling. A user selection records the index and reports it
 * through Action as an int. For the language dropdown, the selection also switches the
 * localization language.
 */
using System;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.Localization;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine.Serialization;
using Zenject;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsEnumGUIType : SettingsValueGUIType
	{
		private bool                     _isController;
		public  DropDownEnum DEnum;
		public  int      CurrentSelectedIndex;

		[FormerlySerializedAs("_regularDropdown")]
		public  CanvasRegularDropDown RegularDropdown;

		private Interactable _enumInteractable;

		private bool _isLanguageDropdown;
		
		[Inject]
		private LocalizationToolMediator _localizationToolMediator;

		public override SettingsValueTypes SettingType => SettingsValueTypes.ENUMERATION;

		public override object Value
		{
			get => GetValue();
			set => SetValue(value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		public bool IsController => _isController;

		/// <summary>
		/// Must run before Value is assigned or interactivity is toggled, since both use
		/// RegularDropdown and the cached Interactable.
		/// </summary>
		public void Initialize(
			DropDownEnum enumValue, int currentIndex,
			string       category, bool isController, bool isLanguageDropdown = false)
		{
			DEnum       = enumValue;
			Category      = category;
			_isController = isController;
			RegularDropdown.InitializeDropDownItems(DEnum.DropDownItems, EnumAction_NewDropDownItemSelected,
			                       currentIndex);
			Value = currentIndex;
			_enumInteractable = RegularDropdown.GetComponentInChildren<Interactable>();
			_isLanguageDropdown = isLanguageDropdown;
		}

		private void EnumAction_NewDropDownItemSelected(int newIndex)
		{
			CurrentSelectedIndex = newIndex;
			Action?.Invoke(Category, Key, CurrentSelectedIndex, CurrentSelectedIndex.GetType());

			if (_isLanguageDropdown)
			{
				_localizationToolMediator.SetLanguage(newIndex, false);
			}
		}

		private void SetValue(object value)
		{
			// The value must be a boxed int; any other type throws InvalidCastException at this
			// cast.
			CurrentSelectedIndex = (int)value;
			RegularDropdown.ElementSelected(this, CurrentSelectedIndex);
		}

		private string GetValue()
		{
			return string.Empty;
		}

		public override void SetTypeInteractable(bool value)
		{
			_enumInteractable.IsEnabled = value;
		}
	}
}
