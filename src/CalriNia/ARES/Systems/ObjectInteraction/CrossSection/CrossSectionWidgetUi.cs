/*
 * Floating button panel for one widget, holding the delete, clipping and lock toggle buttons that
 * the widget wires up in its Start. SetUiLockState keeps the toggle and its image in step with the
 * lock state, and hides delete and clipping while locked. The widget's hover handlers show and
 * hide the panel through its parent transform.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionWidgetUi : CalriNiaGUIElement
    {
        public Microsoft.MixedReality.Toolkit.UI.Interactable _deleteButton;

        public Microsoft.MixedReality.Toolkit.UI.Interactable _clippingButton;

        public Microsoft.MixedReality.Toolkit.UI.Interactable _lockUIToggleButton;

        public GameObject _deleteButtonObject;
        public GameObject _clippingButtonObject;
        /// <summary>
        /// Parent that the widget's hover handlers show and hide as a whole.
        /// </summary>
        public Transform _uiParentObject;
        private CrossSectionWidget _crossSectionWidget;

        private ButtonImageChangerGUI _lockUiButtonImageChanger;

        /// <summary>
        /// Caches the toggle's image changer on the first enable only.
        /// </summary>
        private void OnEnable()
        {
            if (_lockUiButtonImageChanger is null)
            {
                _lockUiButtonImageChanger = _lockUIToggleButton.GetComponent<ButtonImageChangerGUI>();
            }
        }

        public void SetWidget(CrossSectionWidget crossSectionWidget)
        {
            _crossSectionWidget = crossSectionWidget;
        }

        public void SetUiLockState(bool lockUi)
        {
            UpdateLockUiButtonImage(lockUi);
            SetActiveDeleteAndClippingButtons(!lockUi);
        }

        private void UpdateLockUiButtonImage(bool lockUi)
        {
            if (_lockUIToggleButton == null)
            {
                Debug.Log("_lockUIToggleButton is null");
                return;
            }

            // Setting IsToggled from code keeps the toggle in step when the lock comes from the
            // network or from Start rather than a click.
            _lockUIToggleButton.IsToggled = lockUi;

             if (_lockUiButtonImageChanger == null)
             {
                 Debug.Log("buttonImageChanger is null");
                 return;
             }

             _lockUiButtonImageChanger.OnButtonSelected(lockUi);
        }

        /// <summary>
        /// Each missing button object only logs a message; the other button is still switched.
        /// </summary>
        private void SetActiveDeleteAndClippingButtons(bool enable)
        {
            if (_deleteButtonObject != null)
            {
                _deleteButtonObject.SetActive(enable);
            }
            else
            {
                Debug.Log("deleteButtonObject is null for widget: ");
            }

            if (_clippingButtonObject != null)
            {
                _clippingButtonObject.SetActive(enable);
            }
            else
            {
                Debug.Log("clippingButtonObject is null for widget: ");
            }
        }
    }
}
