/*
 * Configures the shared base panel controller for the Content Creation window by supplying its
 * profile, actions, window name and panel offset.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Utilities.Enums;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Controller for Content Creation UI
    /// </summary>
    public class ContentCreationWindowController : BasePanelGUIController<ContentCreationMode>
    {
        protected override MultiPanelWindowGUIElement<ContentCreationMode> GUIPanelWindow { get; set; }

        /// <summary>
        /// nameof yields the enum member's identifier, so the name is the string
        /// "ContentCreationWindow".
        /// </summary>
        protected override string WindowName => nameof(CalriNiaGUIElementType.ContentCreationWindow);

        /// <summary>
        /// Vector3.right is (1, 0, 0).
        /// </summary>
        protected override Vector3 WindowPanelOffset => Vector3.right;

        public ContentCreationWindowController(ContentCreationWindowGUIProfile guiProfile,
            ContentCreationWindowActions actions) : base(guiProfile, actions)
        {
        }
    }
}
