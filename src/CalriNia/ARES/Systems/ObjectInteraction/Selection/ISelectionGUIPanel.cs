using CalriNia.Services.HierarchyService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    public interface ISelectionGUIPanel
    {
        // Create the GUI (first time only).
        void Initialize();

        /// <summary>
        /// Unlike the controller, Initialize and UpdateGui here take no model or flag.
        /// </summary>
        void UpdateSmartSuggestion(HierarchyTreeElement suggestion);

        // Update the GUI.
        void UpdateGui();
    }
}
