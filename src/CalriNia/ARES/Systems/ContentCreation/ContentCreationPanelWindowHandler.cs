using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.Enums;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Main handler for Content Creation UI
    /// </summary>
    public class ContentCreationPanelWindowHandler : MultiPanelWindowHandler<ContentCreationMode>
    {
        [SerializeField] private List<ContentCreationGUIContainer> _GUIContainers = new List<ContentCreationGUIContainer>();
        [SerializeField] private List<ContentCreationPanelModeContainer> _panelContainers = new List<ContentCreationPanelModeContainer>();
        
        
        private ContentCreationWindowController _controller;

        /// <summary>
        /// ConvertAll builds a new list on every access, so edits to the returned list never reach
        /// the serialized list.
        /// </summary>
        protected override List<MultiPanelWindowGUIContainer<ContentCreationMode>> GUIContainers =>
            _GUIContainers.ConvertAll(container => (MultiPanelWindowGUIContainer<ContentCreationMode>)container);

        /// <summary>
        /// This is also rebuilt on each read. The cast is an upcast and cannot fail.
        /// </summary>
        protected override List<BasePanelModeContainer<ContentCreationMode>> PanelContainers =>
            _panelContainers.ConvertAll(container => (BasePanelModeContainer<ContentCreationMode>) container);

        /// <summary>
        /// Sets up the GUI Actions based on the parameters defined in the GUI window
        /// </summary>
        /// <returns> A new instance of <seealso cref="ContentCreationWindowActions"/> </returns>
        public override CalriNiaGUIActions SetGuiActions()
        {
            // This maps the window callbacks to the base handler methods. Each call returns a
            // fresh actions object.
            return new ContentCreationWindowActions
            {
                CloseGUI = CloseGUI,
                BodyCreated = Gui_BodyCreated,
                ModeChanged = Gui_ModeChanged,
                SetGUIEnable = Gui_GuiEnabled
            };
        }
    }
}
