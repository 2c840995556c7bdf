using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.ARES.Runtime.GlobalGUI.GUIElements
{
    /// <summary>
    /// Switches a group of MRTK interactables on or off together. IsInteractable is bindable;
    /// setting it applies the state to the group.
    /// </summary>
    public class InteractableEnabler : MonoBehaviour
    {
        [SerializeField]
        private List<Interactable> _interactables = new List<Interactable>();

        [SerializeField]
        private bool _isInteractable = true;

        public bool IsInteractable
        {
            get => _isInteractable;
            set => EnableInteractables(value);
        }

        public void EnableInteractables(bool isEnabled)
        {
            _isInteractable = isEnabled;
            foreach (Interactable interactable in _interactables)
            {
                if (interactable != null)
                {
                    interactable.IsEnabled = isEnabled;
                }
            }
        }
    }
}
