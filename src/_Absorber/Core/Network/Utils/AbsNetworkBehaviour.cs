using System.Threading;
using Unity.Netcode;

namespace _Absorber.Core.Network.Utils
{
    /// <summary>
    /// NetworkBehaviour with a token that is cancelled when the object despawns, so async work
    /// started while spawned stops with it (the counterpart of destroyCancellationToken).
    /// </summary>
    public class AbsNetworkBehaviour : NetworkBehaviour
    {
        private CancellationTokenSource _despawnTokenSource;

        /// <summary>
        /// Cancelled on despawn (and on destroy). A token asked for after a despawn belongs to the
        /// next spawn.
        /// </summary>
        public CancellationToken despawnCancellationToken => GetCancellationTokenOnDespawn();

        public CancellationToken GetCancellationTokenOnDespawn()
        {
            _despawnTokenSource ??= new CancellationTokenSource();
            return _despawnTokenSource.Token;
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            CancelDespawnToken();
        }

        public override void OnDestroy()
        {
            CancelDespawnToken();
            base.OnDestroy();
        }

        private void CancelDespawnToken()
        {
            if (_despawnTokenSource == null)
                return;

            // Cleared first, so a handler that asks for the token again gets a fresh one.
            var source = _despawnTokenSource;
            _despawnTokenSource = null;
            source.Cancel();
            source.Dispose();
        }
    }
}
