/*
 * Base for tab mediators that show and hide a panel controller under a parent transform set
 * through InitializePanel, guarded by a flag so repeated opens or closes do nothing. After all
 * services register, it waits until the world service is initialized and then reads the IP address
 * containers. From then on it re-reads them every ten seconds and, when the result differs, stores
 * it and calls UpdateIpAddressUi on the main thread. Subclasses supply the controller and may
 * override the UI hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.ARES.Systems.IsarIntegration;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    public abstract class TorviraOverlayTabMediator : BaseCalriNiaGUIMediator
    {
        [SerializeField]
        private TorviraOverlayTabDefinitionContainer _torviraOverlayDefinition;

        [SerializeField]
        protected List<TorviraOverlayPanelHandlerGUIContainer> _GUIContainers
            = new();

        protected abstract ITorviraOverlayPanelHandlerGUIController
            GUIElementGUIController { get; }

        protected ReadOnlyCollection<IPAddressIdentificationContainer>
            IpContainers;

        public TorviraOverlayTabDefinitionContainer TorviraOverlayDefinition
        {
            get { return _torviraOverlayDefinition; }
        }

        private Transform _targetGUIParent;

        /// <summary>
        /// Makes OpenGUI and CloseGUI idempotent: a second open without a close, or a close while
        /// already closed, returns early.
        /// </summary>
        private bool _isGUIOpen;

        public void InitializePanel(Transform targetGUIParent)
        {
            _targetGUIParent = targetGUIParent;
        }

        public override void OpenGUI()
        {
            if (_isGUIOpen)
            {
                return;
            }

            _isGUIOpen = true;
            // The parent is handed over before OpenGUI on every open, so the controller can place
            // its window under it when it creates it.
            GUIElementGUIController.PassOverlayParentTransform(_targetGUIParent);
            GUIElementGUIController.OpenGUI();
        }

        public override void CloseGUI()
        {
            if (!_isGUIOpen)
            {
                return;
            }

            _isGUIOpen = false;
            GUIElementGUIController.CloseGui();
        }

        protected override void OnAllServicesRegistered(
            CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);

            // Setup is deferred until IVeldeLinWorldService has finished initializing.
            RegisterToServiceInitializationCompleted<IVeldeLinWorldService>(
                OnRequiredServicesInitialized);
        }

        private void OnRequiredServicesInitialized(
            CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            // If the app world service is not yet initialized when the callback fires, no IP data
            // is read and no polling starts.
            if (!CalnoDex.AppWorldService.IsInitialized)
            {
                return;
            }

            InitializeSelf();
        }

        protected virtual void InitializeSelf()
        {
            IpContainers = TorviraOverlayHelper.GetIPContainers();
            // The first refresh runs 10 seconds after initialization and then repeats every 10
            // seconds.
            InvokeRepeating(nameof(UpdateIPContainersAsync), 10, 10);
        }

        private async UniTask UpdateIPContainersAsync()
        {
            await UniTask.Yield();
            // The address lookup runs on a thread-pool thread to keep it off the main thread.
            await UniTask.SwitchToTaskPool();

            var ipContainers = TorviraOverlayHelper.GetIPContainers();
            if (!ipContainers.Equals(IpContainers))
            {
                // Returns to the main thread before storing the result and touching the UI, since
                // Unity objects must be used from the main thread.
                await UniTask.SwitchToMainThread();
                IpContainers = ipContainers;
                UpdateIpAddressUi();
            }
        }

        /// <summary>
        /// Empty hook called after IpContainers changes; subclasses override it to redraw their
        /// address display.
        /// </summary>
        protected virtual void UpdateIpAddressUi()
        {

        }

        public override void Initialize()
        {
        }
    }
}
