using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// Holds the connection state of the Torvira stream and reports each change on the main
    /// thread. Starts Offline until the stream reports a state.
    /// </summary>
    public class TorviraPreparationMediator : MonoBehaviour
    {
        private TorviraConnectionStatus _currentConnectionStatus = TorviraConnectionStatus.Offline;

        public event Action<TorviraConnectionStatus> OnConnectionChanged;

        public TorviraConnectionStatus ConnectionStatus
        {
            get => _currentConnectionStatus;
            private set
            {
                _currentConnectionStatus = value;
                VeldeLin.Core.Application.CalnoDex.EnqueueActionToMainThreadQueue(() => { OnConnectionChanged?.Invoke(value); });
            }
        }

        /// <summary>
        /// Sets the stream state; the handlers run from the main thread queue.
        /// </summary>
        public void UpdateConnectionStatus(TorviraConnectionStatus status)
        {
            ConnectionStatus = status;
        }
    }
}
