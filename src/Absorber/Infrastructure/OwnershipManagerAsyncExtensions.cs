using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using System.Threading;
using _Absorber.Infrastructure.Managers.Network.Utility;
namespace Absorber.Infrastructure
{
    /// <summary>
    /// Turns the request/response ownership exchange into one awaitable call that resolves on the
    /// first ownership response after the request.
    /// </summary>
    public static class OwnershipManagerAsyncExtensions
    {
        /// <summary>
        /// Waits asynchronously until ownership of the network object is gained, confirmed, or the request is denied/canceled.
        /// </summary>
        /// <param name="manager">The ownership manager.</param>
        /// <param name="requester">The object requesting ownership.</param>
        /// <param name="cancellationToken">
        /// Cancellation token. If canceled, a late response is ignored and ownership is not reported as gained.
        /// </param>
        /// <returns>True if ownership is gained (or already owned); otherwise, false.</returns>
        public static async Task<bool> WaitForOwnership(this NetworkObjectOwnershipManager manager, object requester, CancellationToken cancellationToken)
        {
            if (manager.IsOwner)
                return true; // Already owned

            if (!manager.CanRequestOwnership)
                return false; // Unable to request ownership 

            // Stays null until a response arrives; being nullable is what lets the wait tell "no
            // answer yet" apart from any answer.
            NetworkObjectOwnershipManager.OwnershipEventType? state = null;
            
            // Subscribe to ownership event
            NetworkObjectOwnershipManager.OwnershipRPCResponse onResponse = null;
            // The handler is assigned after declaration so it can reference itself and
            // unsubscribe.
            onResponse = (response) =>
            {
                // Unsubscribes on the first response, so each call reacts to exactly one response.
                manager.OnOwnershipRPCResponse -= onResponse;
                // A response arriving after cancellation is dropped, so it cannot be reported as
                // ownership gained.
                if (cancellationToken.IsCancellationRequested)
                    return;
                state = response;
            };
            // Subscribes before sending the request, so a response raised straight away is not
            // missed.
            manager.OnOwnershipRPCResponse += onResponse;
            
            // Request ownership
            manager.RequestOwnership(requester);
            
            // Wait for response 
            await UniTask.WaitUntil(() => state != null, PlayerLoopTiming.Update, cancellationToken);
            // A response can land during the same update in which the token is cancelled, so
            // cancellation is checked again here.
            if (cancellationToken.IsCancellationRequested)
                return false;
            
            // Did we get ownership
            return manager.IsOwner || state is NetworkObjectOwnershipManager.OwnershipEventType.Gained or NetworkObjectOwnershipManager.OwnershipEventType.AlreadyOwned;
        }
    }
}
