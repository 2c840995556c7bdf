/*
 * Keeps preferences in memory as key/value dictionaries, with one lazily created singleton store
 * each for bools, Colors, floats, ints and strings. Nothing here loads or saves the values.
 * GetPreference returns the stored value or records the default passed in, and SetPreference
 * overwrites.
 */
using System.Collections.Generic;
using _Absorber.Core.Devices.Unity;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.AppUI.Components.Property.UserPreference {

	public class UserPreferenceBase <TKeys, TValues> {

		private readonly Dictionary<TKeys, TValues> _values = new();

		/// <summary>
		/// Protected so that stores come only from subclasses, such as the singletons below.
		/// </summary>
		protected UserPreferenceBase() {}
		
		public TValues GetPreference(TKeys key, TValues defaultValue) {
			if (_values.TryGetValue(key, out var val)) return val;
			// The first default passed for a key is kept. For example, GetPreference(k, true) and
			// then GetPreference(k, false) both return true.
			_values[key] = defaultValue;
			return defaultValue;
		}

		public void SetPreference(TKeys key, TValues value) {
			_values[key] = value;
		}
	}
	
	public class UserPreferenceBools : UserPreferenceBase<UserPreferenceBoolKey, bool> {
		/// <summary>
		/// The store is built on first access through LazyInstance.
		/// </summary>
		public static UserPreferenceBools Instance => LazyInstance.Value;
		private static readonly System.Lazy<UserPreferenceBools> LazyInstance = new(() => new UserPreferenceBools());
	}
	
	public class UserPreferenceColors : UserPreferenceBase<UserPreferenceColorKey, Color> {
		public static UserPreferenceColors Instance => LazyInstance.Value;
		private static readonly System.Lazy<UserPreferenceColors> LazyInstance = new(() => new UserPreferenceColors());
	}
	
	public class UserPreferenceFloats : UserPreferenceBase<UserPreferenceFloatKey, float> {
		public static UserPreferenceFloats Instance => LazyInstance.Value;
		private static readonly System.Lazy<UserPreferenceFloats> LazyInstance = new(() => new UserPreferenceFloats());
	}
	
	public class UserPreferenceInts : UserPreferenceBase<UserPreferenceIntKey, int> {
		public static UserPreferenceInts Instance => LazyInstance.Value;
		private static readonly System.Lazy<UserPreferenceInts> LazyInstance = new(() => new UserPreferenceInts());
	}
	
	public class UserPreferenceStrings : UserPreferenceBase<UserPreferenceStringKey, string> {
		public static UserPreferenceStrings Instance => LazyInstance.Value;
		private static readonly System.Lazy<UserPreferenceStrings> LazyInstance = new(() => new UserPreferenceStrings());
	}
}
