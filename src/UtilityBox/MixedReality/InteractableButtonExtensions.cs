/*
 * Adds extension helpers for MRTK Interactables. They reach the icon object and label text under a
 * PressableButtonHoloLens2's moving visuals. They also attach click listeners that receive the
 * clicked Interactable. Each add returns the wrapper delegate it registered, because only that
 * instance can later be removed. The list versions pair buttons and listeners by index.
 */
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace UtilityBox.MixedReality
{
    public static class InteractableButtonExtensions
    {
        public static GameObject GetButtonIconObject(this Interactable interactable)
        {
            if (interactable == null)
            {
                Debug.Log("interactable component is null");
                return null;
            }

            var pressableButton = interactable.GetComponent<PressableButtonHoloLens2>();

            if (pressableButton.IsNull())
            {
                return null;
            }

            // Expects a child at OffsetAnchor/ButtonIcon under the MovingButtonIconText transform.
            // If it is absent, Find yields null and reading gameObject throws.
            return pressableButton.MovingButtonIconText.transform.Find("OffsetAnchor/ButtonIcon").gameObject;
        }

        public static TMP_Text GetButtonText(this Interactable interactable)
        {
            var pressableButton = interactable.GetComponent<PressableButtonHoloLens2>();
            // Unlike the icon lookup, there are no null checks here. The first TMP_Text under
            // MovingButtonIconText, itself included, is returned.
            return pressableButton.MovingButtonIconText.transform.GetComponentInChildren<TMP_Text>();
        }

        /// <summary>
        /// Adds a click action that receives the clicked button, returns the registered listener so it can be removed later
        /// </summary>
        public static UnityAction AddOnClickAction(this Interactable button, UnityAction<Interactable> onClickAction)
        {
            // Each call builds a new closure over this button. Removing with a freshly written
            // lambda will not match, so callers must keep the returned listener.
            UnityAction listener = () => onClickAction.Invoke(button);
            button.OnClick.AddListener(listener);
            return listener;
        }

        public static void RemoveOnClickAction(this Interactable button, UnityAction onClickAction)
        {
            button.OnClick.RemoveListener(onClickAction);
        }

        public static UnityAction[] AddOnClickAction(this IList<Interactable> buttons, UnityAction<Interactable> onClickAction)
        {
            var listeners = new List<UnityAction>();

            foreach (var eachButton in buttons)
            {
                var listener = eachButton.AddOnClickAction(onClickAction);
                listeners.Add(listener);
            }

            // Listeners are in the enumeration order of buttons, which the list removal relies on
            // to match each button with its own listener.
            return listeners.ToArray();
        }

        public static void RemoveOnClickAction(this IList<Interactable> buttons, UnityAction[] onClickActions)
        {
            if (buttons.Count != onClickActions.Length)
            {
                // A mismatch is only logged. The loop still runs over buttons.Count, so
                // onClickActions must hold at least that many entries, in the same order.
                Debug.Log("onClickActions count mismatch, plz check");
            }

            for (int i = 0; i < buttons.Count; i++)
            {
                var button = buttons[i];
                var onClickAction = onClickActions[i];
                button.RemoveOnClickAction(onClickAction);
            }
        }
    }
}
