// Stand-in for Unity's UnityEngine.Localization.Components.LocalizeStringEvent (Unity Localization): a component that sends the localized string through OnUpdateString whenever it changes.
using System;
using UnityEngine.Events;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : LocalizedMonoBehaviour
    {
        [Serializable]
        public class StringUnityEvent : UnityEvent<string>
        {
        }

        [SerializeField] private LocalizedString m_StringReference = new LocalizedString();
        [SerializeField] private StringUnityEvent m_UpdateString = new StringUnityEvent();

        private bool m_Subscribed;

        public LocalizedString StringReference
        {
            get => m_StringReference;
            set
            {
                ClearChangeHandler();
                m_StringReference = value;
                if (isActiveAndEnabled)
                    RegisterChangeHandler();
            }
        }

        public StringUnityEvent OnUpdateString
        {
            get => m_UpdateString;
            set => m_UpdateString = value;
        }

        public void RefreshString()
        {
            m_StringReference?.RefreshString();
        }

        public void SetTable(string tableReference)
        {
            if (m_StringReference != null)
                m_StringReference.TableReference = tableReference;
        }

        public void SetEntry(string entryName)
        {
            if (m_StringReference != null)
                m_StringReference.TableEntryReference = entryName;
        }

        protected virtual void OnEnable() => RegisterChangeHandler();

        protected virtual void OnDisable() => ClearChangeHandler();

        private void OnDestroy() => ClearChangeHandler();

        protected internal virtual void UpdateString(string value)
        {
            m_UpdateString?.Invoke(value);
        }

        private void RegisterChangeHandler()
        {
            if (m_StringReference == null || m_Subscribed)
                return;
            m_Subscribed = true;
            m_StringReference.StringChanged += UpdateString;
        }

        private void ClearChangeHandler()
        {
            if (m_StringReference != null && m_Subscribed)
                m_StringReference.StringChanged -= UpdateString;
            m_Subscribed = false;
        }
    }
}
