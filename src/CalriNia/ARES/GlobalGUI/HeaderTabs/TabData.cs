using Microsoft.MixedReality.Toolkit.UI;

namespace CalriNia.ARES.GlobalGUI.HeaderTabs
{
    /// <summary>
    ///     Header model for storing information about header tabs
    /// </summary>
    public class TabData
    {
        /// <summary>
        /// Links an instantiated tab to its profile content. TabIndex is its position in
        /// HeaderTabs.
        /// </summary>
        public HeaderTab Tab;
        public HeaderTabContent TabContent;
        public Interactable Interactable;
        public int TabIndex;
     }
}
