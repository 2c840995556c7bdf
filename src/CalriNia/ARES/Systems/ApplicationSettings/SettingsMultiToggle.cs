/*
 * Edits a MultiToggle value, a map of named booleans, by showing one sub-item row per key.
 * Assigning Value stores the MultiToggle, brings the rows in line with its map and raises Action
 * with the category, key and value. A row click comes back through OnValueChange, which writes the
 * map in place and runs the same SetValue path, so Action fires for both assigned and clicked
 * changes. The interactable state is remembered so that rows created later get it too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.Toggles;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.Services.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit.UI;

using TMPro;

using UnityEngine;
using UnityEngine.Serialization;


namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsMultiToggle : SettingsValueGUIType
	{
		public override SettingsValueTypes SettingType => SettingsValueTypes.MultipleToggle;

		public override object Value
		{
			get => GetValue();
			set => SetValue(this, (MultiToggle)value);
		}

		/// <summary>
		/// Keyed by the map's keys; after UpdateItems it holds exactly one row per key.
		/// </summary>
		private Dictionary<string, SettingsMultiToggleSubItem> _subItems = new Dictionary<string, SettingsMultiToggleSubItem>();
		private bool _isInteractable;

		public override Action<string, string, object, Type> Action { get; set; }

		/// <summary>
		/// Reads through _value, so it can only be used after Value has been assigned.
		/// </summary>
		private Dictionary<string, bool> _multiToggleMap => _value.MultiToggleMap;
		
		private MultiToggle _value;
		[SerializeField] private SettingsMultiToggleSubItem SubItemPrefab;

		public override void SetTypeInteractable(bool value)
		{
			// Stored so that rows rebuilt later in UpdateItems start in the same state.
			_isInteractable = value;
			
			foreach(string key in _subItems.Keys)
			{
				_subItems[key].SetInteractionState(_isInteractable);
			}
		}

		private void SetValue(object sender, MultiToggle value)
		{
			_value = value;
			UpdateItems();
			Action?.Invoke(Category, Key, _value, typeof(MultiToggle));
		}

		private MultiToggle GetValue()
		{
			return _value;
		}

		private void UpdateItems()
		{
			// If the counts match and every key already has a row, the rows are only refreshed,
			// because a key without a row throws on lookup.
			if (_multiToggleMap.Count == _subItems.Count && _multiToggleMap.Keys.All(_subItems.ContainsKey))
			{
				foreach (var key in _multiToggleMap.Keys)
				{
					_subItems[key].UpdateToggle(_multiToggleMap[key]);
				}
				return;
			}

			// Any change in keys destroys every row and rebuilds all of them in map order.
			var toggleList = new Queue<SettingsMultiToggleSubItem>(_subItems.Values);
			while (toggleList.Count > 0)
			{
				Destroy(toggleList.Dequeue().gameObject);
			}
			_subItems.Clear();
			
			foreach (var key in _multiToggleMap.Keys)
			{
				// Rows are parented to this object, so their order under it follows the map order.
				var multiToggle = Instantiate(SubItemPrefab, transform);
				_subItems.Add(key, multiToggle);
				multiToggle.Initialize();
				multiToggle.SetKey(key);
				multiToggle.UpdateToggle(_multiToggleMap[key]);
				multiToggle.OnChange += OnValueChange;
				multiToggle.SetInteractionState(_isInteractable);
			}
		}

		void OnValueChange(object sender, KeyValuePair<string, bool> kvp)
		{
			// Writes into the dictionary owned by _value; since keys don't change, the following
			// SetValue takes the refresh path. Example: map {A: true, B: false}, user clears A,
			// the map becomes {A: false, B: false}, both rows are refreshed, and Action receives
			// the same MultiToggle instance.
			_multiToggleMap[kvp.Key] = kvp.Value;
			SetValue(sender, _value);
		}
	}
}
