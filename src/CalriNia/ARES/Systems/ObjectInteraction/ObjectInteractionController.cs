/*
 * Drives the object interaction window panel through the multi-panel GUI base class and forwards
 * interaction state to it. The mediator assigns itself to InteractionMediator during its own
 * initialization. ObjectInteractionGuiActions reads through that field, so it can only be used
 * after that assignment. State updates reach the panel only when the window is an
 * ObjectInteractionPanel.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public class ObjectInteractionController : BasePanelGUIController<ObjectInteractionMode>
    {
        private const string OBJECT_INTERACTION_WINDOW_NAME = "ObjectInteractionWindow";

        public ObjectInteractionMediator InteractionMediator;

        protected override MultiPanelWindowGUIElement<ObjectInteractionMode> GUIPanelWindow { get; set; }

        public ObjectInteractionPanel InteractionPanel => GUIPanelWindow as ObjectInteractionPanel;
        public ObjectInteractionActions ObjectInteractionGuiActions => InteractionMediator.ObjectInteractionGuiActions;
        protected override string WindowName => OBJECT_INTERACTION_WINDOW_NAME;
        protected override Vector3 WindowPanelOffset => Vector3.right;

        public ObjectInteractionController(ObjectInteractionGUIProfile guiProfile, ObjectInteractionActions actions) : base(guiProfile, actions)
        {
        }

        /// <summary>
        /// Runs the base setup first, then hands this controller to the panel. The as-cast in
        /// InteractionPanel yields null if the window left by the base call is not an
        /// ObjectInteractionPanel.
        /// </summary>
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            ICalriNiaGUIElement guiElement = base.InitializeGUI();
            InteractionPanel.InitializeController(this);
            return guiElement;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void UpdateHeaderContent(ObjectInteractionMode currentMode)
        {
            base.UpdateHeaderContent(currentMode);
        }

        public ObjectInteractionPanel GetInteractionPanel()
        {
            return GUIPanelWindow as ObjectInteractionPanel;
        }

        public void UpdateState(ObjectInteractionState newState)
        {
            if (InteractionPanel != null)
            {
                InteractionPanel.UpdateState(newState);
            }
        }
    }
}
