/*
 * Base for every settings row widget. It holds the row's category, key, value type, a boxed Value
 * and an Action callback, with empty defaults that subclasses override.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class SettingsValueGUIType : CalriNiaGUIElement
	{
		public virtual SettingsValueTypes SettingType { get; }
		public string Category { get; set; }
		public string Key { get; set; }
		public virtual object Value { get; set; }

		public virtual Action<string, string, object, Type> Action { get; set; }

		public virtual void Initialize()
		{
		}

		public int TriggerIndex { get; set; }

		public virtual void SetTypeInteractable(bool value)
		{
		}

		public virtual void ShowHideSettingsItemOnPanel(string category, string key, object value, Type type)
		{
			// Acts as a visibility listener: the value must be a boxed int. The row's parent is
			// shown only when the value equals TriggerIndex, e.g. value 2 with TriggerIndex 2; any
			// other value hides it.
			if ((int)value == TriggerIndex)
			{
				transform.parent.gameObject.SetActive(true);
				return;
			}

			transform.parent.gameObject.SetActive(false);
		}
	}
}
