/*
 * Builds a notification panel from a container. It activates the child layout whose
 * NotificationType matches the container, fills the title and body with localized strings, and
 * enables or disables follow-the-view behaviour. It then instantiates one button per button
 * container in the layout's ButtonArea. Each button runs its container's callback and then raises
 * NotificationClose with this GameObject, which the GUI controller uses to destroy the panel. A
 * separate background panel is chosen when there are more than three buttons.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.Notifications
{
    public class ARESNotification : CalriNiaGUIElement
    {
        /// <summary>
        /// Overwritten in InitNotification with every ARESNotificationLayout under this object.
        /// </summary>
        public ARESNotificationLayout[] NotificationLayouts;
        /// <summary>
        /// Receives every instantiated button in creation order.
        /// </summary>
        public List<GameObject> Button;

        [SerializeField]
        private GameObject backgroundPanelSingleLineButton = default;

        [SerializeField]
        private GameObject backgroundPanelMultiLinesButton = default;

        /// <summary>
        /// Carries this panel's GameObject so the subscriber knows which instance to close.
        /// </summary>
        public event Action<GameObject> NotificationClose;
        
        private SolverHandler _solverHandler;
        /// <summary>
        /// The layout that matched the container's type. If several match, the last one in child
        /// order wins.
        /// </summary>
        private ARESNotificationLayout _selectedLayout = default;
        private GameObject _buttonPrefab = default;

        public void InitNotification(ICalriNiaNotificationContainer notificationContainer, GameObject buttonPrefab)
        {
            _buttonPrefab = buttonPrefab;

            // The explicit cast requires a BaseARESNotificationContainer. Any other implementation
            // throws InvalidCastException.
            BaseARESNotificationContainer container = (BaseARESNotificationContainer)notificationContainer;

            // The true argument includes inactive children, so layouts switched off before are
            // still found.
            NotificationLayouts = GetComponentsInChildren<ARESNotificationLayout>(true);
            _solverHandler = GetComponent<SolverHandler>();

            // Must follow the two lookups above, because it reads NotificationLayouts and
            // _solverHandler.
            InitNotificationLayoutType(container);

            // For example, a confirmation with five button containers selects the multi-line
            // background, while three or fewer keep the single-line one.
            bool overThreeButtons = container.ButtonContainer.Length > 3;

            backgroundPanelSingleLineButton.SetActive(!overThreeButtons);
            backgroundPanelMultiLinesButton.SetActive(overThreeButtons);
        }

        private void InitNotificationLayoutType(BaseARESNotificationContainer container)
        {
            foreach (var layout in NotificationLayouts)
            {
                // Compares against the runtime NotificationType, which the container's Awake sets
                // from InitialType.
                if (container.NotificationType == layout.NotificationType)
                {
                    layout.gameObject.SetActive(true);
                    _selectedLayout = layout;
                }
                else
                {
                    layout.gameObject.SetActive(false);
                }                  
            }

            // These steps run after the loop, because each of them reads the _selectedLayout it
            // picked.
            SetActiveStateOfSolverHandler(container.FollowUserView);
            PopulateTitleContent(container.HeaderLocaID, container.DynamicHeaderParameters);
            PopulateBodyMessage(container.BodyLocaID, container.DynamicBodyParameters);
            
            // Buttons are parented under _selectedLayout.ButtonArea, which also requires a layout
            // to have been selected first.
            CreateButtons(container);

            // The icon is set only when the container supplies a material and the layout has an
            // Icon renderer. Otherwise the layout keeps its default.
            if (container.PreviewIconMaterial != null &&
                _selectedLayout.Icon != null)
            {
                PopulateIconImage(container);
            }
        }

        private void SetActiveStateOfSolverHandler(bool value)
        {
            _solverHandler.enabled = value;
        }

        /// <summary>
        /// The dynamic parameters are forwarded with the localized string to the inherited
        /// AddLocaIDToLocalizedContent on the layout's Title object.
        /// </summary>
        private void PopulateTitleContent(LocalizedString title, params string[] dynamicParamters)
        {
            AddLocaIDToLocalizedContent(_selectedLayout.Title, title, dynamicParamters);
        }

        private void PopulateBodyMessage(LocalizedString bodyMessage, params string[] dynamicParamters)
        {
            AddLocaIDToLocalizedContent(_selectedLayout.BodyMessage, bodyMessage, dynamicParamters);
        }

        private void PopulateIconImage(ICalriNiaNotificationContainer container)
        {
            // Assigning .material gives this renderer its own material instance, as Unity does for
            // Renderer.material.
            _selectedLayout.Icon.material = container.PreviewIconMaterial;
        }

        private void CreateButtons(BaseARESNotificationContainer notificationContainer)
        {
            if (notificationContainer == null)
            {
                Debug.LogError("Notification Container Not received!!!");
            }

            var buttonContainers = notificationContainer.ButtonContainer;

            foreach (var buttonContainer in buttonContainers)
            {
                // Buttons are added in array order, so ButtonContainer[0] becomes the first child
                // in ButtonArea.
                var button = Instantiate(_buttonPrefab, _selectedLayout.ButtonArea.transform);
                Button.Add(button);

                //Add the Loca ID
                GameObject buttonChild = button.GetComponentInChildren<TMPro.TMP_Text>().gameObject;
                // The label comes from the first TMP_Text found in the button prefab.
                LocalizedString locaString = buttonContainer.ButtonLabelLocalizedString;
                AddLocaIDToLocalizedContent(buttonChild, locaString);

                var calriNiaAction = button.GetComponentInChildren<CalriNiaAction>();

                //Add the callback of the action
                calriNiaAction.AddListener(() => buttonContainer.NotificationCallbackAction?.Invoke());
                //Add the Close notification function
                calriNiaAction.AddListener(CloseNotificationWindow);
                
            }
        }

        /// <summary>
        /// Raises NotificationClose with this GameObject. The panel does not destroy itself.
        /// </summary>
        private void CloseNotificationWindow()
        {
            NotificationClose?.Invoke(this.gameObject);
        }
    }
}
