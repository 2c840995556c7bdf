/*
 * Reads and writes the values of one settings category through the application settings provider.
 * Reads that fail log an error and return the caller's default. Each write sets the value and then
 * saves the category's whole container to PlayerPrefs through the IO mediator. The bool, int,
 * float and color methods all pass through the generic GetData and SetData, and colors are stored
 * as a Vector3.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.Services.ApplicationSettingsProvider;

using UnityEngine;

using UtilityBox;
namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class AresSettingSerializer
	{
		private ICalnoDexSettingsProvider _settingsProvider;

		public ICalnoDexSettingsProvider SettingsProvider
		{
			// Resolved from CalnoDex on first use and cached for the life of this
			// serializer.
			get { return _settingsProvider ?? (_settingsProvider = CalnoDex.ApplicationSettingsProvider); }
		}

		/// <summary>
		/// Asks the provider again on every access, so it always reflects the provider's current
		/// container for the category.
		/// </summary>
		public ICategorySettingsContainer SettingsContainer => SettingsProvider.GetSettings(_settingsCategory);

		private string _settingsCategory;
		private SettingsIOMediator _settingsIOMediator;

		public AresSettingSerializer(string settingsCategory, SettingsIOMediator settingsIOMediator)
		{
			_settingsCategory = settingsCategory;
			_settingsIOMediator = settingsIOMediator;
		}

		public T GetData<T>(string settingKey, T defaultValue = default)
		{
			// Only a successful lookup returns the stored value; a missing key or a value of the
			// wrong type ends in the default.
			if(SettingsProvider.TryGetValueFromSettings(_settingsCategory, settingKey, out T data))
			{
				return data;
			}
			Debug.LogError("Value not found, retrurning default value");
			return defaultValue;
		}

		public void SetData<T>(string settingKey, T value)
		{
			if(!SettingsProvider.TrySetValueToSettings(_settingsCategory, settingKey, value, true))
			{
				Debug.LogError("Setting value not set, setting category or key might be invalid");
			}

			// The save runs even when the set failed, so it writes whatever the container
			// currently holds.
			var container = SettingsProvider.GetSettings( _settingsCategory );
			_settingsIOMediator.SaveSettings(container, SettingsSavedFileType.PlayerPrefs);
		}

		public bool GetBoolData(string settingKey, bool defaultValue = false)
		{
			return GetData(settingKey, defaultValue);
		}

		public void SetBoolData(string settingKey, bool value)
		{
			SetData(settingKey, value);
		}

		public int GetIntData(string settingKey, int defaultValue = 0)
		{
			return GetData(settingKey, defaultValue);
		}

		public void SetIntData(string settingKey, int value)
		{
			SetData(settingKey, value);
		}

		public float GetFloatData(string settingKey, float defaultValue = 0)
		{
			return GetData(settingKey, defaultValue);
		}

		public void SetFloatData(string settingKey, float value)
		{
			SetData(settingKey, value);
		}

		public void SetColorData(string settingKey, Color color)
		{
			// Colors are converted to a Vector3 by ToVector3 before storage and rebuilt by ToColor
			// on read.
			SetData(settingKey, color.ToVector3());
		}

		public Color GetColorData(string settingKey)
		{
			// A missing color falls back to Vector3.one before it is converted.
			return GetData(settingKey, Vector3.one).ToColor();
		}
	}
}
