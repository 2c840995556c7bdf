// Stand-in for Unity's UnityEngine.UIElements.Button (UI Toolkit): a text element that raises clicked when pressed and released.
using System;

namespace UnityEngine.UIElements
{
    public class Button : TextElement
    {
        public new static readonly string ussClassName = "unity-button";
        public static readonly string iconUssClassName = ussClassName + "--with-icon";
        /// <summary>
        /// iconOnlyUssClassName is never applied in this stub, while Unity adds it to a button that
        /// has an icon but no text.
        /// </summary>
        public static readonly string iconOnlyUssClassName = ussClassName + "--icon-only";
        public static readonly string imageUSSClassName = ussClassName + "__image";

        private Clickable m_Clickable;
        private Background m_IconImage;
        private Image m_ImageElement;

        public Button() : this(null) { }

        public Button(Action clickEvent) : this(default, clickEvent) { }

        public Button(Background iconImage, Action clickEvent = null)
        {
            AddToClassList(ussClassName);
            clickable = new Clickable(clickEvent);
            focusable = true;
            tabIndex = 0;
            this.iconImage = iconImage;
            RegisterCallback<NavigationSubmitEvent>(OnNavigationSubmit);
        }

        public Clickable clickable
        {
            get => m_Clickable;
            set
            {
                if (m_Clickable != null && m_Clickable.target == this)
                    this.RemoveManipulator(m_Clickable);
                m_Clickable = value;
                if (m_Clickable != null)
                    this.AddManipulator(m_Clickable);
            }
        }

        public event Action clicked
        {
            add
            {
                if (m_Clickable == null)
                    clickable = new Clickable(value);
                else
                    m_Clickable.clicked += value;
            }
            remove
            {
                if (m_Clickable != null)
                    m_Clickable.clicked -= value;
            }
        }

        public Background iconImage
        {
            get => m_IconImage;
            set
            {
                m_IconImage = value;
                if (value.IsEmpty())
                {
                    m_ImageElement?.RemoveFromHierarchy();
                    m_ImageElement = null;
                    RemoveFromClassList(iconUssClassName);
                    return;
                }
                if (m_ImageElement == null)
                {
                    m_ImageElement = new Image();
                    m_ImageElement.AddToClassList(imageUSSClassName);
                    hierarchy.Insert(0, m_ImageElement);
                    AddToClassList(iconUssClassName);
                }
                if (value.texture != null) m_ImageElement.image = value.texture;
                else if (value.sprite != null) m_ImageElement.sprite = value.sprite;
                else if (value.renderTexture != null) m_ImageElement.image = value.renderTexture;
                else m_ImageElement.vectorImage = value.vectorImage;
            }
        }

        private void OnNavigationSubmit(NavigationSubmitEvent evt)
        {
            m_Clickable?.SimulateSingleClick(evt);
            evt.StopPropagation();
        }

        [System.Serializable]
        public new class UxmlSerializedData : TextElement.UxmlSerializedData
        {
            public override object CreateInstance() => new Button();
        }
    }
}
