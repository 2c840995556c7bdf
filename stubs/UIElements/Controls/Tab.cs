// Stand-in for Unity's UnityEngine.UIElements.Tab (UI Toolkit): a page of a TabView with a header label.
using System;

namespace UnityEngine.UIElements
{
    public class Tab : VisualElement
    {
        public static readonly string ussClassName = "unity-tab";
        public static readonly string tabHeaderUssClassName = ussClassName + "__header";
        public static readonly string tabHeaderLabelUssClassName = tabHeaderUssClassName + "-label";
        public static readonly string contentUssClassName = ussClassName + "__content-container";

        private readonly VisualElement m_ContentContainer;
        private readonly Label m_TabHeaderLabel;

        public event Action<Tab> selected;

        public Tab() : this(null) { }

        public Tab(string label)
        {
            AddToClassList(ussClassName);
            tabHeader = new VisualElement();
            tabHeader.AddToClassList(tabHeaderUssClassName);
            m_TabHeaderLabel = new Label(label);
            m_TabHeaderLabel.AddToClassList(tabHeaderLabelUssClassName);
            tabHeader.Add(m_TabHeaderLabel);
            m_ContentContainer = new VisualElement { name = "unity-tab__content-container" };
            m_ContentContainer.AddToClassList(contentUssClassName);
            hierarchy.Add(m_ContentContainer);
            tabHeader.RegisterCallback<PointerDownEvent>(_ => (parent?.GetFirstOfType<TabView>() ?? GetFirstAncestorOfType<TabView>())?.SelectTab(this));
        }

        public VisualElement tabHeader { get; }

        public string label
        {
            get => m_TabHeaderLabel.text;
            set => m_TabHeaderLabel.text = value;
        }

        public override VisualElement contentContainer => m_ContentContainer;

        internal void SetSelected(bool isSelected)
        {
            m_ContentContainer.style.display = isSelected ? DisplayStyle.Flex : DisplayStyle.None;
            if (isSelected)
                selected?.Invoke(this);
        }
    }
}
