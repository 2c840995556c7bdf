/*
 * Holds a single keyboard instance for the mediator and moves it to whichever input field asks for
 * it. Initialization must run before positioning: it stores the mediator and spawns a keyboard
 * only when none exists, so repeated calls reuse the same instance. UpdatePosition places the
 * keyboard at the field's spawn hint position when one is set, and otherwise half a unit in front
 * of the field.
 */
using CalriNia.ARES.GlobalGUI.VirtualKeyboard;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Boundary;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.UI;

namespace CalriNia.ARES.Systems.Keyboards
{
    public class VirtualKeyboard
    {
        public ARESKeyboardMediator Mediator = null;
        public KeyboardManager CurrentKeyboardManager = null;

        /// <summary>
        /// Throws if read before a keyboard has been spawned.
        /// </summary>
        public Transform CurrentKeyboardTransform => CurrentKeyboardManager.gameObject.transform;

        public void Initialization(ARESKeyboardMediator sentMediator)
        {
            Mediator = sentMediator;
            if (CurrentKeyboardManager == null)
            {
                CurrentKeyboardManager = Mediator.SpawnKeyboard();
            }
        }

        public void UpdatePosition( InputFieldScript sender )
        {
            // Does nothing when no field is given or no keyboard has been spawned yet.
            if(sender == null || CurrentKeyboardManager == null)
            {
                return;
            }

            Transform setHint = sender.KeyboardSpawnPosition;
            // The default position is 0.5 units along the field's forward axis, starting from the
            // field's position.
            Vector3 position = sender.gameObject.transform.position + (sender.gameObject.transform.forward * 0.5f);
            Quaternion rotation = sender.gameObject.transform.rotation;
            if (setHint != null)
            {
                Transform target = sender.KeyboardSpawnPosition.transform;
                position = target.position;
                CurrentKeyboardTransform.rotation = target.rotation;
            }

            CurrentKeyboardTransform.position = position;
            CurrentKeyboardTransform.rotation = rotation;
        }
    }
}
