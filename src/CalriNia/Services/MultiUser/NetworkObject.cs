using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// A game object registered under a network id that is the same on every peer.
    /// </summary>
    public class NetworkObject
    {
        public uint Id;
        public GameObject GameObject;
    }
}
