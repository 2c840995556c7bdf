// Stand-in for Unity's UnityEngine.Localization.LocalizedReference (Unity Localization): a reference to a table and an entry; also a UI Toolkit binding.
using System;
using UnityEngine.Localization.Tables;
using UnityEngine.UIElements;

namespace UnityEngine.Localization
{
    [Serializable]
    public abstract class LocalizedReference : CustomBinding
    {
        [SerializeField] private TableReference m_TableReference;
        [SerializeField] private TableEntryReference m_TableEntryReference;

        public TableReference TableReference
        {
            get => m_TableReference;
            set
            {
                if (value.Equals(m_TableReference))
                    return;
                m_TableReference = value;
                ForceUpdate();
            }
        }

        public TableEntryReference TableEntryReference
        {
            get => m_TableEntryReference;
            set
            {
                if (value.Equals(m_TableEntryReference))
                    return;
                m_TableEntryReference = value;
                ForceUpdate();
            }
        }

        /// <summary>
        /// Setting this does not refresh the string here, while Unity's LocalizedReference calls
        /// ForceUpdate when the override changes.
        /// </summary>
        public Locale LocaleOverride { get; set; }

        public bool WaitForCompletion { get; set; }

        public bool IsEmpty => m_TableReference.ReferenceType == TableReference.Type.Empty || m_TableEntryReference.ReferenceType == TableEntryReference.Type.Empty;

        public void SetReference(TableReference table, TableEntryReference entry)
        {
            bool changed = !table.Equals(m_TableReference) || !entry.Equals(m_TableEntryReference);
            m_TableReference = table;
            m_TableEntryReference = entry;
            if (changed)
                ForceUpdate();
        }

        protected internal abstract void ForceUpdate();

        public override string ToString() => $"{m_TableReference}/{m_TableEntryReference}";
    }
}
