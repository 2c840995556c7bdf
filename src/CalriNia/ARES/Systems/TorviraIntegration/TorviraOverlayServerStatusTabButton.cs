/*
 * Switches between a connected and a disconnected icon whenever the injected mediator reports a
 * connection change. It subscribes in Start and unsubscribes in OnDestroy, so the icons keep their
 * scene state until the first event arrives. Only Connected shows the connected icon;
 * Disconnected, Pending and Offline all show the disconnected one, and any other value leaves the
 * icons as they are.
 */
using CalriNia.ARES.Systems.AppInitialization;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    public class TorviraOverlayServerStatusTabButton : MonoBehaviour
    {
        [Inject]
        private TorviraPreparationMediator _torviraPreparationMediator;

        [SerializeField]
        private GameObject _connectedIcon;

        [SerializeField]
        private GameObject _disconnectedIcon;

        private void Start()
        {
            // Injection must have filled the mediator before Start runs, or this subscription
            // throws.
            _torviraPreparationMediator.OnConnectionChanged += TorviraPreparationMediator_OnConnectionChanged;
        }

        private void TorviraPreparationMediator_OnConnectionChanged(TorviraConnectionStatus connectionStatus)
        {
            // For example, Pending calls SetConnectedUi(false): the connected icon is hidden and
            // the disconnected icon is shown.
            switch (connectionStatus)
            {
                case TorviraConnectionStatus.Disconnected:
                    SetConnectedUi(false);
                    break;

                case TorviraConnectionStatus.Pending:
                    SetConnectedUi(false);
                    break;

                case TorviraConnectionStatus.Connected:
                    SetConnectedUi(true);
                    break;

                case TorviraConnectionStatus.Offline:
                    SetConnectedUi(false);
                    break;
            }
        }

        private void SetConnectedUi(bool isConnected)
        {
            // The two icons are always set to opposite states, so exactly one of them is active
            // after any handled event.
            _connectedIcon.SetActive(isConnected);
            _disconnectedIcon.SetActive(!isConnected);
        }

        private void OnDestroy()
        {
            _torviraPreparationMediator.OnConnectionChanged -= TorviraPreparationMediator_OnConnectionChanged;
        }

        private void Update()
        {

        }
    }
}
