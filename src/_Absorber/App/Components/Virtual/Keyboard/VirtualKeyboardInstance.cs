/*
 * Holds the references VirtualKeyboard reads from each spawned keyboard: its layout, the validator
 * PressKey consults, an optional own input field, the priority menu and event trigger used for the
 * open and close events, and the ForceMenuPriority used to position it. VirtualKeyboard calls
 * EnableFollow each time the keyboard is shown.
 */
using _Absorber.App.Components.UI.Menu.Priority;
using _Absorber.App.Utility;
using _Absorber.App.Utility.Events;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Components.Virtual.Keyboard
{
    public class VirtualKeyboardInstance : SerializedMonoBehaviour
    {
        public KeyboardLayouts KeyboardLayout;
        /// <summary>
        /// Must be assigned, because PressKey calls Validate on it without a null check.
        /// </summary>
        public IInputFieldValidation InputValidator;

        /// <summary>
        /// When this is set, typing goes into this field, and the field that opened the keyboard
        /// only mirrors it.
        /// </summary>
        [SerializeField] private VirtualInputField _onKeyboardInputField;
        public VirtualInputField OnKeyboardInputField => _onKeyboardInputField;
        [SerializeField] private _Absorber.App.MenuPriority.Abstract.IPriorityMenu _priorityMenu;
        public _Absorber.App.MenuPriority.Abstract.IPriorityMenu PriorityMenu => _priorityMenu;
        [SerializeField] private AbsorberUIEventTrigger _eventTrigger;
        public AbsorberUIEventTrigger EventTrigger => _eventTrigger;
        [SerializeField] private ForceMenuPriority _forceMenuPriority;
        public ForceMenuPriority ForceMenuPriority => _forceMenuPriority;
        [SerializeField] private BillboardTextToTransform billboard;
        [SerializeField] private RadialView radialView;

        public void EnableFollow()
        {
            // Disables the billboard and enables RadialView following; either one may be missing,
            // and a missing one is skipped.
            if(billboard != null)
                billboard.enabled = false;

            if(radialView != null)
                radialView.enabled = true;
        }
    }
}
