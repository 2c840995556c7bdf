// Stand-in for Unity's UnityEngine.Localization.LocalizedString (Unity Localization): a localized string: a table entry looked up in the selected locale, formatted with its arguments and local variables; tells listeners and bound UI elements when it changes.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.Core.Extensions;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;
using UnityEngine.UIElements;

namespace UnityEngine.Localization
{
    [Serializable]
    public class LocalizedString : LocalizedReference, IVariableGroup, IDictionary<string, IVariable>, IVariableValueChanged
    {
        public delegate void ChangeHandler(string value);

        private readonly Dictionary<string, IVariable> m_LocalVariables = new Dictionary<string, IVariable>();
        [NonSerialized] private readonly List<(VisualElement element, BindingId id)> m_BoundElements = new List<(VisualElement, BindingId)>();
        [NonSerialized] private ChangeHandler m_ChangeHandler;
        private IList<object> m_Arguments;
        [NonSerialized] private bool m_ListeningToLocale;

        public LocalizedString() { }

        public LocalizedString(TableReference tableReference, TableEntryReference entryReference)
        {
            SetReference(tableReference, entryReference);
        }

        public IList<object> Arguments
        {
            get => m_Arguments;
            set
            {
                m_Arguments = value;
                RefreshString();
            }
        }

        public bool HasChangeHandler => m_ChangeHandler != null;

        public event ChangeHandler StringChanged
        {
            add
            {
                if (value == null)
                    return;
                m_ChangeHandler += value;
                UpdateLocaleListening();
                // The new handler is called at once with a synchronous lookup, and RefreshString
                // also looks up synchronously; Unity's LocalizedString loads its table
                // asynchronously and may call handlers only once loading completes.
                value(GetLocalizedString());
            }
            remove
            {
                m_ChangeHandler -= value;
                UpdateLocaleListening();
            }
        }

        public event Action<IVariable> ValueChanged;

        public string GetLocalizedString() => GetLocalizedString(m_Arguments);

        public string GetLocalizedString(params object[] arguments) => GetLocalizedString((IList<object>)arguments);

        public string GetLocalizedString(IList<object> arguments)
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference, arguments, LocaleOverride, this);
        }

        /// <summary>Looks the string up again and tells every listener and bound element.</summary>
        public bool RefreshString()
        {
            if (m_ChangeHandler == null && m_BoundElements.Count == 0 && ValueChanged == null)
                return false;
            string value = GetLocalizedString();
            m_ChangeHandler?.Invoke(value);
            foreach ((VisualElement element, BindingId id) in m_BoundElements.ToArray())
                SetElementProperty(element, id, value);
            ValueChanged?.Invoke(this);
            return true;
        }

        protected internal override void ForceUpdate() => RefreshString();

        private void UpdateLocaleListening()
        {
            bool wanted = m_ChangeHandler != null || m_BoundElements.Count > 0;
            if (wanted == m_ListeningToLocale)
                return;
            m_ListeningToLocale = wanted;
            if (wanted)
                LocalizationSettings.SelectedLocaleChanged += OnSelectedLocaleChanged;
            else
                LocalizationSettings.SelectedLocaleChanged -= OnSelectedLocaleChanged;
        }

        private void OnSelectedLocaleChanged(Locale locale) => RefreshString();

        // ---------- UI Toolkit binding: element.SetBinding("text", localizedString) ----------

        protected internal override void OnActivated(VisualElement element, BindingId bindingId)
        {
            m_BoundElements.RemoveAll(b => b.element == element && b.id == bindingId);
            m_BoundElements.Add((element, bindingId));
            UpdateLocaleListening();
            SetElementProperty(element, bindingId, GetLocalizedString());
        }

        protected internal override void OnDeactivated(VisualElement element, BindingId bindingId)
        {
            m_BoundElements.RemoveAll(b => b.element == element && b.id == bindingId);
            UpdateLocaleListening();
        }

        // ---------- IVariable: a localized string can be a placeholder value of another ----------

        public object GetSourceValue(ISelectorInfo selector) => GetLocalizedString();

        // ---------- local variables ----------

        private void OnVariableChanged(IVariable variable) => RefreshString();

        public bool TryGetValue(string name, out IVariable value) => m_LocalVariables.TryGetValue(name, out value);

        public void Add(string name, IVariable variable)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentException("Name must not be null or empty.", nameof(name));
            if (variable == null)
                throw new ArgumentNullException(nameof(variable));
            m_LocalVariables.Add(name, variable);
            if (variable is IVariableValueChanged changed)
                changed.ValueChanged += OnVariableChanged;
            RefreshString();
        }

        public void Add(KeyValuePair<string, IVariable> item) => Add(item.Key, item.Value);

        public bool Remove(string name)
        {
            if (!m_LocalVariables.TryGetValue(name, out IVariable v))
                return false;
            m_LocalVariables.Remove(name);
            if (v is IVariableValueChanged changed)
                changed.ValueChanged -= OnVariableChanged;
            RefreshString();
            return true;
        }

        public bool Remove(KeyValuePair<string, IVariable> item) => Remove(item.Key);

        public bool ContainsKey(string name) => m_LocalVariables.ContainsKey(name);

        public bool Contains(KeyValuePair<string, IVariable> item) => m_LocalVariables.TryGetValue(item.Key, out IVariable v) && v == item.Value;

        public void Clear()
        {
            foreach (IVariable v in m_LocalVariables.Values)
            {
                if (v is IVariableValueChanged changed)
                    changed.ValueChanged -= OnVariableChanged;
            }
            m_LocalVariables.Clear();
            RefreshString();
        }

        public IVariable this[string name]
        {
            get => m_LocalVariables[name];
            set
            {
                if (m_LocalVariables.TryGetValue(name, out IVariable old) && old is IVariableValueChanged oldChanged)
                    oldChanged.ValueChanged -= OnVariableChanged;
                m_LocalVariables[name] = value;
                if (value is IVariableValueChanged changed)
                    changed.ValueChanged += OnVariableChanged;
                RefreshString();
            }
        }

        public ICollection<string> Keys => m_LocalVariables.Keys;

        public ICollection<IVariable> Values => m_LocalVariables.Values;

        public int Count => m_LocalVariables.Count;

        public bool IsReadOnly => false;

        public void CopyTo(KeyValuePair<string, IVariable>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, IVariable>>)m_LocalVariables).CopyTo(array, arrayIndex);

        public IEnumerator<KeyValuePair<string, IVariable>> GetEnumerator() => m_LocalVariables.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
