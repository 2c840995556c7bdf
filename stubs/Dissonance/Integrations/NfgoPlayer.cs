// Stand-in for Dissonance's Netcode for GameObjects integration NfgoPlayer (voice chat library): the networked player component the voice system tracks.
using Unity.Netcode;

namespace Dissonance.Integrations.Unity_NFGO
{
    public class NfgoPlayer : NetworkBehaviour, IDissonancePlayer
    {
        public string PlayerId => OwnerClientId.ToString();

        public bool IsTracking => IsSpawned;

        public bool IsLocalPlayer => IsOwner;
    }
}
