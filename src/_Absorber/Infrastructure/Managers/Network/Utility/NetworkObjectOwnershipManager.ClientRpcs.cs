using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.Network.Utility
{
    public partial class NetworkObjectOwnershipManager
    {
        #region Client RPCs

        /// <summary>
        /// The server's answer to an ownership request or return, sent only to the client it
        /// concerns. The request is settled either way, so stale-data filtering ends; a client that
        /// does not hold the object afterwards (hasOwnership false) forgets its requesters, so its
        /// next request starts from an empty set. Listeners get the event type.
        /// </summary>
        [Rpc(SendTo.SpecifiedInParams)]
        void ClientResponse_ClientRpc(bool hasOwnership, OwnershipEventType eventType, RpcParams rpcParams = default)
        {
            IsFilteringStaleData = false;
            if (!hasOwnership)
                _reqMutex.Clear();

            OnOwnershipRPCResponse?.Invoke(eventType);
        }

        #endregion
    }
}
