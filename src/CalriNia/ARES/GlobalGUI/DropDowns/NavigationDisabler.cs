using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class NavigationDisabler : MonoBehaviour
    {
        private Selectable _uiElement;

        private void Awake()
        {
            _uiElement = GetComponent<Selectable>();
        }

        /// <summary>
        /// Checked every frame, so any later change back to a navigation mode is undone within one
        /// frame.
        /// </summary>
        private void Update()
        {
            // Check if the UI element still has an assigned navigation, if yes change it to none
            if (_uiElement.navigation.mode != Navigation.Mode.None)
            {
                DisableInput();
            }
        }

        private void DisableInput()
        {
            // Navigation is a struct, so it has to be copied, changed and assigned back for the
            // element to pick up the change.
            var tmpnav = _uiElement.navigation;
            tmpnav.mode = Navigation.Mode.None;
            _uiElement.navigation = tmpnav;
        }
    }
}
