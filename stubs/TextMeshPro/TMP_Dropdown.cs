// Stand-in for Unity's TMPro.TMP_Dropdown (TextMeshPro): a selectable that picks one of its options; shows the chosen one in its caption.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        protected internal class DropdownItem : MonoBehaviour
        {
            public TMP_Text text { get; set; }
            public Image image { get; set; }
            public RectTransform rectTransform => transform as RectTransform;
            public Toggle toggle { get; set; }
        }

        [Serializable]
        public class OptionData
        {
            public OptionData() { }

            public OptionData(string text)
            {
                this.text = text;
            }

            public OptionData(Sprite image)
            {
                this.image = image;
            }

            public OptionData(string text, Sprite image, Color color)
            {
                this.text = text;
                this.image = image;
                this.color = color;
            }

            public string text { get; set; }
            public Sprite image { get; set; }
            public Color color { get; set; } = Color.white;
        }

        [Serializable]
        public class OptionDataList
        {
            public List<OptionData> options { get; set; } = new List<OptionData>();
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private int m_Value;
        /// <summary>
        /// Unity does not serialize the auto-property inside OptionDataList, so options set in the
        /// Inspector are not kept in this stub, unlike TMP's serialized option list.
        /// </summary>
        [SerializeField] private OptionDataList m_Options = new OptionDataList();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public RectTransform template { get; set; }
        public TMP_Text captionText { get; set; }
        public Image captionImage { get; set; }
        public Graphic placeholder { get; set; }
        public TMP_Text itemText { get; set; }
        public Image itemImage { get; set; }
        public bool IsExpanded { get; private set; }
        public bool MultiSelect { get; set; }

        public List<OptionData> options
        {
            get => m_Options.options;
            set
            {
                m_Options.options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => SetValue(value);
        }

        public void SetValueWithoutNotify(int input) => SetValue(input, false);

        private void SetValue(int v, bool sendCallback = true)
        {
            if (Application.isPlaying && (v == m_Value || options.Count == 0))
                return;
            // MultiSelect is never read in this stub, so the value is always clamped to a single
            // index, unlike TMP, which treats the value as a bit mask of chosen options when
            // MultiSelect is on.
            m_Value = Mathf.Clamp(v, placeholder != null ? -1 : 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback)
                m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            OptionData data = m_Value >= 0 && m_Value < options.Count ? options[m_Value] : null;
            if (captionText != null)
                captionText.text = data?.text ?? string.Empty;
            if (captionImage != null)
            {
                captionImage.sprite = data?.image;
                captionImage.enabled = captionImage.sprite != null;
            }
            if (placeholder != null)
                placeholder.enabled = options.Count == 0 || m_Value == -1;
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
                this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
        {
            foreach (Sprite s in options)
                this.options.Add(new OptionData(s));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = placeholder != null ? -1 : 0;
            RefreshShownValue();
        }

        /// <summary>Opens the list (no list is drawn; items are made only when a template is set).</summary>
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || IsExpanded)
                return;
            // Only the flag changes here, while TMP also builds the visible list from the
            // template, with its items and a click blocker.
            IsExpanded = true;
        }

        public void Hide()
        {
            IsExpanded = false;
        }

        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            // Returns the template itself, unlike TMP, which instantiates a copy for each item.
            return itemTemplate;
        }

        protected virtual void DestroyItem(DropdownItem item) { }

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }
}
