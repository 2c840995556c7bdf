/*
 * Stores one application setting whose active kind, held in _settingsValueType, decides which of
 * several typed backing fields holds its value. The constructor sets default values and then fills
 * two lookup tables keyed by that kind. One table holds setters that cast an incoming object to
 * the field's type, and the other holds getters that box the field back. The Value property routes
 * reads and writes through these tables, and ValueType reads a third, fixed table. Changing
 * _settingsValueType therefore changes which field every later read or write touches.
 */
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using RangeInt = CalriNia.VeldeLin.Utilities.TypeUtils.RangeInt;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    [Serializable]
    public class BaseSettingsItem : ISettingsItem
    {
        /// <summary>
        /// Used as the dictionary key when ParsedSettingsContainer gathers a container's items, so
        /// two items with the same key in one container make its Dictionary.Add throw.
        /// </summary>
        [Tooltip("Key definition name, don't use special symbols")]
        [SerializeField] protected string _key;
        [Tooltip("Gives information, if the setting is exposed in the UI")]
        [SerializeField] protected bool _exposed;
        [Tooltip("Gives information, if the setting is read from and written to the Settings Save File")]
        [SerializeField] protected bool _includedInSaveFile;
        
        /// <summary>
        /// Selects the active backing field below; only the field for this kind is read or written
        /// through Value, while the other fields keep whatever they last held.
        /// </summary>
        [Tooltip("Settings type, to evaluate the current value")]
        [SerializeField] protected SettingsValueTypes _settingsValueType;
        [SerializeField] protected string StringValue;
        /// <summary>
        /// Shared by the Int and Enumeration kinds, so switching between those two kinds keeps the
        /// same number.
        /// </summary>
        [SerializeField] protected int IntValue;
        /// <summary>
        /// FormerlySerializedAs lets Unity load data saved under the earlier field name into this
        /// field.
        /// </summary>
        [SerializeField, FormerlySerializedAs("MultiEnumValue")] protected MultiEnum MultiEnumIndexes;
        [SerializeField] protected float FloatValue;
        [SerializeField] protected bool BoolValue;
        /// <summary>
        /// Toggle has its own flag, separate from BoolValue, although both kinds report bool as
        /// their type.
        /// </summary>
        [SerializeField] protected bool ToggleValue;

        [SerializeField] protected Vector3 Vector3Value;
        [SerializeField] protected Vector2 Vector2Value;
        [SerializeField] protected Quaternion QuaternionValue;
        [SerializeField] protected RangeFloat RangeFloatValue;
        [SerializeField] protected RangeInt RangeIntValue;

        [SerializeField] protected MultiToggle MultiToggleValue;
        /// <summary>
        /// Kept apart from MultiToggleValue, although both kinds report typeof(MultiToggle) as
        /// their value type.
        /// </summary>
        [SerializeField] protected MultiToggle SwitchableMultiToggleValue;
        /// <summary>
        /// Custom values are stored as a string; FormerlySerializedAs keeps data saved under the
        /// older field name.
        /// </summary>
        [SerializeField, FormerlySerializedAs("ThumbnailBoolValue")] protected string CustomValue;

        /// <summary>
        /// Filled by Initialize; each entry casts the incoming object to the registered type before
        /// storing it.
        /// </summary>
        private readonly Dictionary<SettingsValueTypes, Action<object>> _settingsValueToNativeMapper = new Dictionary<SettingsValueTypes, Action<object>>();
        private readonly Dictionary<SettingsValueTypes, Func<object>> _settingsValToObjectMapper = new Dictionary<SettingsValueTypes, Func<object>>();
        /// <summary>
        /// Fixed value type per kind, returned by ValueType; Enumeration reports int because it is
        /// stored in IntValue, and kinds not listed here give null.
        /// </summary>
        private readonly Dictionary<SettingsValueTypes, Type> _settingsValToTypeMapper = new Dictionary<SettingsValueTypes, Type>
            {
            { SettingsValueTypes.Bool, typeof(bool) },
            { SettingsValueTypes.Int, typeof(int) },
            { SettingsValueTypes.Float, typeof(float) },
            { SettingsValueTypes.Quaternion, typeof(Quaternion) },
            { SettingsValueTypes.String, typeof(string) },
            { SettingsValueTypes.Vector2, typeof(Vector2) },
            { SettingsValueTypes.Vector3, typeof(Vector3) },
            { SettingsValueTypes.RangeInt, typeof(RangeInt) },
            { SettingsValueTypes.RangeFloat, typeof(RangeFloat) },
            { SettingsValueTypes.Enumeration, typeof(int) },
            { SettingsValueTypes.MultiToggle, typeof(MultiToggle) },
            { SettingsValueTypes.SwitchableMultiToggle, typeof(MultiToggle) },
            { SettingsValueTypes.MultiEnumeration, typeof(MultiEnum) },
            { SettingsValueTypes.Toggle, typeof(bool) },
            { SettingsValueTypes.Custom, typeof(string) }
        };
        
        /// <summary>
        /// IntValue and FloatValue are left at 0. Initialize fills the lookup tables, and until it
        /// has run every Value write logs an error and every read returns null.
        /// </summary>
        public BaseSettingsItem() 
        {
            _key = "Key";
            _exposed = true;
            _includedInSaveFile = true;

            StringValue = "";
            BoolValue = true;
            ToggleValue = true;
            Vector3Value = Vector3.zero;
            Vector2Value = Vector2.zero;
            QuaternionValue = Quaternion.identity;
            RangeFloatValue = RangeFloat.ZeroToOne;
            RangeIntValue = RangeInt.ZeroToTen;

            CustomValue = string.Empty;

            Initialize();
        }

        public bool IsExposed => _exposed;
        public bool IsIncludedInSaveFile => _includedInSaveFile;
        public string Key => _key;
        public object Value
        {
            get => GetValueAsObject();
            set => SetValueAsObject(value);
        }
        public Type ValueType => DetermineType();
        public SettingsValueTypes SettingValueTypes => _settingsValueType;

        /// <summary> Sets the values depending on <see cref="SettingsValueTypes"/> </summary>
        /// <param name="value"> the value to set </param>
        protected virtual void SetValueAsObject(object value)
        {
            // Example: with _settingsValueType set to Float, passing a boxed 2.5f stores 2.5 in
            // FloatValue, but passing a boxed int 2 throws InvalidCastException from the unboxing
            // cast in Register instead of converting.
            if (_settingsValueToNativeMapper.TryGetValue(_settingsValueType, out var action))
            {
                action.Invoke(value);
                return;
            }
            // Reached when no setter is registered for the current kind; the value is dropped.
            Debug.LogError("Type is not defined.");
        }

        /// <summary> Register all settings types. </summary>
        private void Initialize()
        {
            // Each kind may be registered only once per table, because Dictionary.Add throws on a
            // duplicate key and would abort construction.
            Register<bool>(SettingsValueTypes.Bool, (value) => BoolValue = value);
            Register<bool>(SettingsValueTypes.Toggle, (value) => ToggleValue = value);
            Register<int>(SettingsValueTypes.Int, (value) => IntValue = value);
            Register<int>(SettingsValueTypes.Enumeration, (value) => IntValue = value);
            Register<float>(SettingsValueTypes.Float, (value) => FloatValue = value);
            Register<Quaternion>(SettingsValueTypes.Quaternion, (value) => QuaternionValue = value);
            Register<string>(SettingsValueTypes.String, (value) => StringValue = value);
            Register<Vector2>(SettingsValueTypes.Vector2, (value) => Vector2Value = value);
            Register<Vector3>(SettingsValueTypes.Vector3, (value) => Vector3Value = value);
            Register<RangeInt>(SettingsValueTypes.RangeInt, (value) => RangeIntValue = value);
            Register<RangeFloat>(SettingsValueTypes.RangeFloat, (value) => RangeFloatValue = value);
            Register<MultiToggle>(SettingsValueTypes.MultiToggle, (value) => MultiToggleValue = value);
            Register<MultiToggle>(SettingsValueTypes.SwitchableMultiToggle, (value) => SwitchableMultiToggleValue = value);
            Register<MultiEnum>(SettingsValueTypes.MultiEnumeration, (value) => MultiEnumIndexes = value);
            Register<string>(SettingsValueTypes.Custom, (value) => CustomValue = value);

            // These lambdas return object, so overload resolution picks the Func<object> Register.
            // Value-typed fields are boxed on each read, so changing the returned box does not
            // change the field.
            Register<bool>(SettingsValueTypes.Bool, () => BoolValue);
            Register<bool>(SettingsValueTypes.Toggle, () => ToggleValue);
            Register<int>(SettingsValueTypes.Int, () => IntValue);
            Register<int>(SettingsValueTypes.Enumeration, () => IntValue);
            Register<float>(SettingsValueTypes.Float, () => FloatValue);
            Register<Quaternion>(SettingsValueTypes.Quaternion, () => QuaternionValue);
            Register<string>(SettingsValueTypes.String, () => StringValue);
            Register<string>(SettingsValueTypes.Button, () => StringValue);
            Register<Vector2>(SettingsValueTypes.Vector2, () => Vector2Value);
            Register<Vector3>(SettingsValueTypes.Vector3, () => Vector3Value);
            Register<RangeInt>(SettingsValueTypes.RangeInt, () => RangeIntValue);
            Register<RangeFloat>(SettingsValueTypes.RangeFloat, () => RangeFloatValue);
            Register<MultiToggle>(SettingsValueTypes.MultiToggle, () => MultiToggleValue);
            Register<MultiToggle>(SettingsValueTypes.SwitchableMultiToggle, () => SwitchableMultiToggleValue);
            Register<MultiEnum>(SettingsValueTypes.MultiEnumeration, () => MultiEnumIndexes);
            Register<string>(SettingsValueTypes.Custom, () => CustomValue);
        }

        /// <summary> Registers element in mapper to set value as object </summary>
        /// <typeparam name="T"> reference type of the callback (normally not used) </typeparam>
        /// <param name="valueType"> the settings value type to define this value </param>
        /// <param name="updateCallback"> the callback to set the value </param>
        private void Register<T>(SettingsValueTypes valueType, Action<T> updateCallback)
        {
            // The cast runs each time the setter is invoked, not at registration; a null value
            // throws for value-typed kinds and is stored as null for string kinds.
            _settingsValueToNativeMapper.Add(valueType, value => updateCallback((T)value));
        }

        /// <summary> Registers element in mapper to get value as object </summary>
        /// <typeparam name="T"> reference type of the callback (normally not used) </typeparam>
        /// <param name="valueType"> the settings value type to define this value </param>
        /// <param name="updateCallback"> the callback to get the value </param>
        private void Register<T>(SettingsValueTypes valueType, Func<object> updateCallback)
        {
            // T is not used here; the getter is stored as given.
            _settingsValToObjectMapper.Add(valueType, updateCallback);
        }

        /// <summary> Gets the value depending on 
        /// saved type 
        /// <see cref="SettingsValueTypes"/> 
        /// casted as object
        /// </summary>
        /// <returns> the current saved value casted as object </returns>
        protected virtual object GetValueAsObject()
        {
            // Returns null when the current kind has no getter registered, which callers cannot
            // tell apart from a stored null string.
            if (_settingsValToObjectMapper.TryGetValue(_settingsValueType, out var objectFunc))
            {
                return objectFunc.Invoke();
            }
            return null;
        }

        protected virtual Type DetermineType()
        {
            // Example: Enumeration yields typeof(int) and SwitchableMultiToggle yields
            // typeof(MultiToggle); kinds missing from the table yield null.
            if(_settingsValToTypeMapper.TryGetValue(_settingsValueType, out Type type)) 
            {
                return type;
            }

            return null;
        }

        /// <summary>
        /// Override tostring
        /// </summary>
        /// <returns> The key for printing the desired value </returns>
        public override string ToString()
        {
            // Falls back to an empty string when no key is set.
            return Key ?? "";
        }
    }
}
