using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	/// <summary>
	/// A settings row of several drop-downs, one per slot of a MultiEnum value. Each drop-down picks
	/// the index of its slot; a change reports the whole MultiEnum.
	/// </summary>
	public class SettingsMultiEnumGUIType : SettingsValueGUIType
	{
		public List<CanvasRegularDropDown> RegularDropdowns = new List<CanvasRegularDropDown>();

		private List<int> _selectedIndexes = new List<int>();

		public override SettingsValueTypes SettingType => SettingsValueTypes.Unity_MultiEnum;

		public override object Value
		{
			get => new MultiEnum(new List<int>(_selectedIndexes));
			set => SetValue((MultiEnum)value);
		}

		public override Action<string, string, object, Type> Action { get; set; }

		/// <summary>
		/// Slot i of the value is shown by drop-down i with the items of enumValues[i]. Slots
		/// without a drop-down are kept as they are.
		/// </summary>
		public void Initialize(List<DropDownEnum> enumValues, MultiEnum currentValue, string category)
		{
			Category = category;
			_selectedIndexes = new List<int>(currentValue.MultiEnums);
			for (int i = 0; i < RegularDropdowns.Count && i < enumValues.Count; i++)
			{
				int titleIndex = i < _selectedIndexes.Count ? _selectedIndexes[i] : 0;
				RegularDropdowns[i].IntializeDropDownItemsForHandSettingMenu(enumValues[i].DropDownItems,
					DropDown_ItemSelected, titleIndex);
			}

			SetValue(currentValue);
		}

		public void SetValue(MultiEnum value)
		{
			_selectedIndexes = new List<int>(value.MultiEnums);
			for (int i = 0; i < RegularDropdowns.Count && i < _selectedIndexes.Count; i++)
			{
				RegularDropdowns[i].ElementSelected(this, _selectedIndexes[i]);
			}
		}

		private void DropDown_ItemSelected(int newIndex, CanvasRegularDropDown dropDown)
		{
			int slot = RegularDropdowns.IndexOf(dropDown);
			if (slot < 0)
			{
				return;
			}

			while (_selectedIndexes.Count <= slot)
			{
				_selectedIndexes.Add(0);
			}

			_selectedIndexes[slot] = newIndex;
			var value = new MultiEnum(new List<int>(_selectedIndexes));
			Action?.Invoke(Category, Key, value, value.GetType());
		}

		public override void SetTypeInteractable(bool value)
		{
			foreach (var dropDown in RegularDropdowns)
			{
				dropDown.enabled = value;
			}
		}
	}
}
