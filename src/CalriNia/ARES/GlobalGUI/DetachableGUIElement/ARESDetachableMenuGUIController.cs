/*
 * Connects a GUI controller to the DetachableMenu component on its element's game object. When the
 * element is initialized, the controller subscribes to the menu's enable event and close-button
 * event. When the element is destroyed, it unsubscribes and then passes on to the base class. An
 * enable event is forwarded to SetGUIEnabled and a close-button press to OnGuiClosed. Objects
 * without a DetachableMenu component go straight to the base behaviour.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.DetachableGUIElement
{
    public abstract class ARESDetachableMenuGUIController : BaseUiController
    {
        protected ARESDetachableMenuGUIController(CalriNiaGUIActions guiActions) : base(guiActions)
        {
        }

        /// <summary>
        /// In this case the closing of the gui doesn't get triggered when the gui is destroyed,
        /// instead OnGuiClosed will be triggered only if the DetachableMenuCloseButtonIsPressed or
        /// the CloseGUIAction is invoked
        /// </summary>
        protected override ICalriNiaGUIElement InitializeGUI(GameObject guiElementGameObject)
        {
            // The subscription is made before the base call; the element returned is whatever the
            // base initialization produces.
            RegisterToDetachableMenuCloseButtonEvent(guiElementGameObject);
            return base.InitializeGUI(guiElementGameObject);
        }

        protected override ICalriNiaGUIElement DestroyGui(GameObject guiElementGameObject, bool destroyGUIElementGameObject = true)
        {
            // Unsubscribing first means that once the base has torn the element down, no menu
            // event can reach this controller.
            UnregisterFromDetachableMenuCloseButtonEvent(guiElementGameObject);
            return base.DestroyGui(guiElementGameObject, destroyGUIElementGameObject);
        }

        protected void RegisterToDetachableMenuCloseButtonEvent(GameObject guiElementGameObject)
        {
            DetachableMenu detachableMenu = guiElementGameObject.GetComponent<DetachableMenu>();
            // Unity's bool conversion treats a missing or destroyed component as false, so objects
            // without a DetachableMenu are skipped without error.
            if (!detachableMenu)
            {
                return;
            }

            // Each handler is removed before it is added, so registering the same menu twice still
            // leaves one subscription and each event calls the handler once.
            detachableMenu.OnSetEnableForVuforia -= OnSetEnableForVuforia;
            detachableMenu.OnSetEnableForVuforia += OnSetEnableForVuforia;
            detachableMenu.OnDetachableMenuCloseButtonPressed -= OnDetachableMenuCloseButtonPressed;
            detachableMenu.OnDetachableMenuCloseButtonPressed += OnDetachableMenuCloseButtonPressed;
        }

        protected void UnregisterFromDetachableMenuCloseButtonEvent(GameObject guiElementGameObject)
        {
            DetachableMenu detachableMenu = guiElementGameObject.GetComponent<DetachableMenu>();
            if (!detachableMenu)
            {
                return;
            }

            detachableMenu.OnSetEnableForVuforia -= OnSetEnableForVuforia;
            detachableMenu.OnDetachableMenuCloseButtonPressed -= OnDetachableMenuCloseButtonPressed;
        }

        private void OnSetEnableForVuforia(object sender, bool enable)
        {
            SetGUIEnabled(enable);
        }

        /// <summary>
        /// The bool argument is not read; any press closes the GUI.
        /// </summary>
        private void OnDetachableMenuCloseButtonPressed(object sender, bool menuWasClosedWithDetachableMenuCloseButton)
        {
            OnGuiClosed();
        }
    }
}
