/*
 * Writes a bound value into one variable of a localized string on this object or a child, then
 * redraws that string. Start finds the LocalizeStringEvent and binds the path to the setter-only
 * LocalizedVariable property. Each value set replaces the variable of the same name with a
 * StringVariable and calls RefreshString. Variables the string doesn't already declare are
 * ignored, and the binding is removed on destroy. The LocalizedVariable class is the name and
 * value pair that travels through the binding, and it compares by value.
 */
using Peppermint.DataBinding;
using Sirenix.Utilities;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
    public class LocalizedVariableBinder : MonoBehaviour
    {
        [SerializeField] BindingPath _bindingPath;

        LocalizeStringEvent _target = default;
        IBinding _binding = default;
        IDataContext _dataContext = default;

        /// <summary>
        /// Unlike the other binders, this has no legacy string fallback, so it returns an empty
        /// string when no path is selected in the Inspector.
        /// </summary>
        public string Path
        {
            get
            {
                if (!_bindingPath.SelectedPath.IsNullOrWhitespace())
                {
                    return _bindingPath.SelectedPath;
                }

                return "";
            }
        }
        /// <summary>
        /// The binding delivers a plain object, so it is cast to LocalizedVariable. A value of
        /// another type throws InvalidCastException, and a null value leaves the current text
        /// unchanged.
        /// </summary>
        public object LocalizedVariable
        {
            set
            {
                if (value == null)
                {
                    return;
                }

                LocalizedVariable newVariable = (LocalizedVariable)value;
                var localizedString = _target.StringReference;

                // The variable must already exist in the string reference. If the string declares
                // "count" and the value's VariableName is "count", that entry is replaced; any
                // other name leaves the text as it is.
                localizedString.TryGetValue(newVariable.VariableName, out IVariable currentVariable);
                if(currentVariable != null)
                {
                    // The entry is swapped for a new StringVariable instead of being edited in
                    // place, and RefreshString then formats the string again with the new value.
                    localizedString[newVariable.VariableName] = new StringVariable { Value = newVariable.Value };
                    _target.RefreshString();
                }
            }
        }
        void Start()
        {
            // Passing true lets the search include inactive children.
            _target = GetComponentInChildren<LocalizeStringEvent>(true);
            if(_target == null)
            {
                Debug.LogError("Requires a Localized String component", gameObject);
                return;
            }
            // The binding is created only after _target is found, because the setter reads
            // _target.StringReference.
            CreateBinding();
            if (_bindingPath.SelectedPath.IsNullOrWhitespace())
            {
                Debug.LogWarning("NoBindingPath was defined in the Inspector the legacy string based Path is used. Please add a View Model and Path; Name of GameObject " + transform.gameObject.name, this);
            }
        }
        void CreateBinding()
        {
            _binding = new Binding(Path, this, nameof(LocalizedVariable));
            BindingUtility.AddBinding(_binding, transform, ref _dataContext);
       
        }
        void OnDestroy()
        {
            BindingUtility.RemoveBinding(_binding, _dataContext);
        }
    }
    /// <summary>
    /// Two instances are equal when both strings match ordinally. The hash folds both fields with
    /// the 17/23 multiply-add pattern inside unchecked, so arithmetic overflow wraps instead of
    /// throwing.
    /// </summary>
    public class LocalizedVariable : IEquatable<LocalizedVariable>
    {
        public string VariableName;
        public string Value;

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 23 + VariableName.GetHashCode();
                hash = hash * 23 + Value.GetHashCode();
                return hash;
            }
        }

        public bool Equals(LocalizedVariable other)
        {
            if(ReferenceEquals(this, other))
            {
                return true;
            }
            if(other is null)
            {
                return false;
            }
            return VariableName == other.VariableName
                && Value == other.Value;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as LocalizedVariable);
        }
        /// <summary>
        /// A null left operand is handled here, and a null right operand is handled by Equals
        /// returning false.
        /// </summary>
        public static bool operator ==(LocalizedVariable left, LocalizedVariable right)
        {
            if (left is null)
                return right is null;
            return left.Equals(right);
        }

        public static bool operator !=(LocalizedVariable left, LocalizedVariable right)
        {
            return !(left == right);
        }
    }
}
