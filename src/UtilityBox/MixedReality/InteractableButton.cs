/*
 * Provides a concrete button on top of InteractableButtonBase, whose overrides only defer to the
 * base. It adds static helpers that attach or detach one GameObject-taking handler on a whole
 * array of buttons. The base raises OnClick with the clicked button's GameObject, so one handler
 * can tell the buttons apart.
 */
using UnityEngine;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine.Events;

namespace UtilityBox.MixedReality
{
    public class InteractableButton : InteractableButtonBase
    {
        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Reset()
        {
            base.Reset();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        protected override void OnButtonClick()
        {
            base.OnButtonClick();
        }

        /// <summary>
        /// Helper Method, Add simiar OnClick action to array of buttons
        /// </summary>
        public static void AddButtonsOnClickAction(InteractableButton[] buttons, UnityAction<GameObject> onClickAction)
        {
            // A null array, or a null element, throws before or while looping.
            int count = buttons.Length;
            for (int i = 0; i < count; i++)
            {
                buttons[i].OnClick += onClickAction;
            }
        }
        
        public static void RemoveButtonsOnClickAction(InteractableButton[] buttons, UnityAction<GameObject> onClickAction)
        {
            int count = buttons.Length;
            for (int i = 0; i < count; i++)
            {
                // Delegate removal matches by method and target, so passing the same handler used
                // for adding detaches it from each button.
                buttons[i].OnClick -= onClickAction;
            }
        }
    }
}
