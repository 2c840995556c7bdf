using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Base for one Isar overlay tab. It opens and closes its panel through the controller. Once the
    /// app world service is initialized, it sets itself up and polls the local IP containers every
    /// 10 seconds so subclasses can show them.
    /// </summary>
    public abstract class IsarOverlayTabMediator : BaseCalriNiaGUIMediator
    {
        [SerializeField]
        private IsarOverlayTabDefinitionContainer _isarOverlayDefinition;

        [SerializeField]
        protected List<IsarOverlayPanelHandlerGUIContainer> _GUIContainers = new();

        protected abstract IIsarOverlayPanelHandlerGUIController GUIElementGUIController { get; }

        protected ReadOnlyCollection<IPAddressIdentificationContainer> IpContainers;

        public IsarOverlayTabDefinitionContainer IsarOverlayDefinition => _isarOverlayDefinition;

        private Transform _targetGUIParent;

        private bool _isGUIOpen;

        /// <summary>
        /// Call this before OpenGUI. The stored parent is handed to the controller on every open.
        /// </summary>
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

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnAllServicesRegistered(eventArgs);

            RegisterToServiceInitializationCompleted<IVeldeLinWorldService>(OnRequiredServicesInitialized);
        }

        private void OnRequiredServicesInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            if (!CalnoDex.AppWorldService.IsInitialized)
            {
                return;
            }

            InitializeSelf();
        }

        protected virtual void InitializeSelf()
        {
            IpContainers = IsarOverlayHelper.GetIPContainers();
            InvokeRepeating(nameof(UpdateIPContainersAsync), 10, 10);
        }

        private async UniTask UpdateIPContainersAsync()
        {
            await UniTask.Yield();
            // The address lookup runs on the thread pool; the assignment and the UI update run
            // back on the main thread.
            await UniTask.SwitchToTaskPool();

            var ipContainers = IsarOverlayHelper.GetIPContainers();
            if (!ipContainers.Equals(IpContainers))
            {
                await UniTask.SwitchToMainThread();
                IpContainers = ipContainers;
                UpdateIpAddressUi();
            }
        }

        /// <summary>
        /// Hook for subclasses. It runs on the main thread after IpContainers has been replaced.
        /// </summary>
        protected virtual void UpdateIpAddressUi()
        {
        }

        public override void Initialize()
        {
        }
    }
}
