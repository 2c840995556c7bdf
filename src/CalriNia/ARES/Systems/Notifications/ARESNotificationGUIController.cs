/*
 * Shows one notification at a time and queues interrupted ones on a stack. If a notification
 * arrives while another is open, the open container is pushed and its GUI destroyed before the new
 * one is instantiated. When a panel closes through its own button, the most recently pushed
 * container is reopened one frame later. Panels spawn 0.4 units in front of the main camera,
 * rotated to match it, and the profile supplies the panel and button prefabs.
 */
using System.Collections;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Services.NotificationService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Notifications
{
    public class ARESNotificationGUIController : BaseUiController, ICalriNiaNotificationGUIController
    {
        private readonly CalriNiaNotificationGUIProfile _guiProfile;
        /// <summary>
        /// Last in, first out. For example: A is open, B pushes A, and C pushes B. Closing C
        /// reopens B, and closing B then reopens A.
        /// </summary>
        private readonly Stack<ICalriNiaNotificationContainer> _notificationStack = new Stack<ICalriNiaNotificationContainer>();

        /// <summary>
        /// Non-null together while a panel is shown, and cleared together in CloseNotification.
        /// </summary>
        private ICalriNiaNotificationContainer _currentContainer;
        private CalriNiaGUIElement _currentNotification;

        public ARESNotificationGUIController(CalriNiaNotificationGUIProfile guiProfile, CalriNiaNotificationGUIActions actions) : base(actions)
        {
            _guiProfile = guiProfile;
        }

        public void OpenNotification(ICalriNiaNotificationContainer notificationContainer)
        {
            // A null container is logged and ignored, and any open notification stays.
            if (notificationContainer == null)
            {
                Debug.LogError("Notification GUI Controller didn't Receive Container!!!");
                return;
            }
            
            if (_currentContainer != null)
            {
                // The interrupted container is saved before its GUI is destroyed.
                // CloseNotification is called directly here, not through NotificationClose, so
                // nothing is popped.
                _notificationStack.Push(_currentContainer);
                CloseNotification(_currentNotification.gameObject);
            }
            
            _currentContainer = notificationContainer;

            var notificationGui = InitializeGUI(notificationContainer);
            _currentNotification = (CalriNiaGUIElement)notificationGui;

            OnGuiOpened(_currentNotification);
        }

        /// <summary>
        /// Subscribed to each panel's NotificationClose, so it runs when any button on the panel is
        /// clicked.
        /// </summary>
        private void CloseNotificationAndContinueWithStack(GameObject notification)
        {
            CloseNotification(notification);

            // With an empty stack, closing ends the chain and nothing reopens.
            if (_notificationStack.Count <= 0)
                return;
            
            var next = _notificationStack.Pop(); // same as Peek, but removes it as well
            if (next == null)
            {
                Debug.Log("Hö?");
                return;
            }
            // Reopening is deferred through a coroutine started on CalnoDex rather than done
            // inline.
            CalnoDex.RemoteStartCoroutine(DelayedNextNotification(next));
        }

        private IEnumerator DelayedNextNotification(ICalriNiaNotificationContainer nextNotification)
        {
            yield return null; //to be sure that the current notification is removed
            OpenNotification(nextNotification);
        }

        private void CloseNotification(GameObject notificationObj)
        {
            // Clearing these first means the next OpenNotification sees no current container and
            // does not push the one just closed.
            _currentContainer = null;
            _currentNotification = null;
            // The component is fetched before DestroyGui so OnGuiClosed still receives it.
            var notification = notificationObj.GetComponent<ARESNotification>();

            DestroyGui(notificationObj, true);
            OnGuiClosed(notification);
        }

        private ICalriNiaGUIElement InitializeGUI(ICalriNiaNotificationContainer notificationContainer)
        {
            GameObject notificationGameObject = InstantiateNotificationGUI();
            // The GameObject overload of InitializeGUI produces the element this method returns.
            // The panel content is filled afterwards.
            ICalriNiaGUIElement guiElement = InitializeGUI(notificationGameObject);

            InitializeNotification(notificationGameObject, notificationContainer);

            return guiElement;
        }

        private GameObject InstantiateNotificationGUI()
        {
            var notification = _guiProfile.NotificationPrefab;

            var cameraTransform = CameraCache.Main.transform;
            // For example, a camera at the origin looking along +z gives a spawn point of (0, 0,
            // 0.4).
            var position = cameraTransform.position + cameraTransform.forward * 0.4f;

            var forward = cameraTransform.forward;
            var up = cameraTransform.up;
            // Uses the camera's own forward and up, so the panel takes exactly the camera's
            // orientation.
            var rotation = Quaternion.LookRotation(forward, up);

            // Position and rotation are world-space, and the panel is parented under
            // AppUiTransform.
            return Object.Instantiate(notification, position, rotation, AppUiTransform);
        }

        private void InitializeNotification(GameObject notificationGameObject, ICalriNiaNotificationContainer notificationContainer)
        {
            ARESNotification notification = notificationGameObject.GetComponent<ARESNotification>();

            // Unity's implicit bool is false when the prefab lacks ARESNotification. The panel
            // then stays without buttons or a close subscription.
            if (!notification)
            {
                return;
            }

            notification.InitNotification(notificationContainer, _guiProfile.NotificationButtonPrefab);
            // Removing before adding keeps at most one subscription per panel.
            notification.NotificationClose -= CloseNotificationAndContinueWithStack;
            notification.NotificationClose += CloseNotificationAndContinueWithStack;
        }
    }
}
