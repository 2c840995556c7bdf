// Stand-in for Unity's UnityEngine.UIElements.TabView (UI Toolkit): a row of tab headers and the content of the active tab.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class TabView : VisualElement
    {
        public static readonly string ussClassName = "unity-tab-view";
        public static readonly string headerContainerClassName = ussClassName + "__header-container";
        public static readonly string contentContainerUssClassName = ussClassName + "__content-container";

        private readonly VisualElement m_HeaderContainer;
        private readonly VisualElement m_ContentContainer;
        private readonly List<Tab> m_Tabs = new List<Tab>();
        private Tab m_ActiveTab;

        public event Action<Tab, Tab> activeTabChanged;

        public TabView()
        {
            AddToClassList(ussClassName);
            m_HeaderContainer = new VisualElement { name = "unity-tab-view__header-container" };
            m_HeaderContainer.AddToClassList(headerContainerClassName);
            hierarchy.Add(m_HeaderContainer);
            m_ContentContainer = new VisualElement { name = "unity-tab-view__content-container" };
            m_ContentContainer.AddToClassList(contentContainerUssClassName);
            hierarchy.Add(m_ContentContainer);
            m_ContentContainer.RegisterCallback<AttachToPanelEvent>(_ => SyncTabs());
        }

        public override VisualElement contentContainer => m_ContentContainer;

        public Tab activeTab
        {
            get
            {
                SyncTabs();
                return m_ActiveTab;
            }
            set => SelectTab(value);
        }

        public int selectedTabIndex
        {
            get
            {
                SyncTabs();
                return m_ActiveTab == null ? -1 : m_Tabs.IndexOf(m_ActiveTab);
            }
            set
            {
                SyncTabs();
                if (value >= 0 && value < m_Tabs.Count)
                    SelectTab(m_Tabs[value]);
            }
        }

        private void SyncTabs()
        {
            var current = new List<Tab>();
            foreach (VisualElement child in m_ContentContainer.Children())
            {
                if (child is Tab t)
                    current.Add(t);
            }
            foreach (Tab t in current)
            {
                if (!m_Tabs.Contains(t))
                {
                    m_Tabs.Add(t);
                    m_HeaderContainer.Add(t.tabHeader);
                    t.SetSelected(false);
                }
            }
            foreach (Tab t in m_Tabs.ToArray())
            {
                if (!current.Contains(t))
                {
                    m_Tabs.Remove(t);
                    t.tabHeader.RemoveFromHierarchy();
                    if (m_ActiveTab == t)
                        m_ActiveTab = null;
                }
            }
            if (m_ActiveTab == null && m_Tabs.Count > 0)
                SelectTab(m_Tabs[0]);
        }

        internal void SelectTab(Tab tab)
        {
            if (tab == null || tab == m_ActiveTab)
                return;
            Tab previous = m_ActiveTab;
            m_ActiveTab = tab;
            foreach (Tab t in m_Tabs)
                t.SetSelected(t == tab);
            activeTabChanged?.Invoke(previous, tab);
        }
    }
}
