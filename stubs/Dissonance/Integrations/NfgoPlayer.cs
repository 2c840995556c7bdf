// Stand-in for Dissonance's Netcode for GameObjects integration NfgoPlayer: the player object's voice identity (its owner's client id),
// tracked by the scene's DissonanceComms while it is spawned.
using Unity.Netcode;
using UnityEngine;

namespace Dissonance.Integrations.Unity_NFGO
{
    public class NfgoPlayer : NetworkBehaviour, IDissonancePlayer
    {
        public string PlayerId => OwnerClientId.ToString();

        public bool IsTracking => IsSpawned;

        public new bool IsLocalPlayer => IsOwner;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            Object.FindFirstObjectByType<DissonanceComms>()?.TrackPlayerPosition(this);
        }

        public override void OnNetworkDespawn()
        {
            Object.FindFirstObjectByType<DissonanceComms>()?.StopTracking(this);
            base.OnNetworkDespawn();
        }
    }
}
