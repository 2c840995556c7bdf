/*
 * Holds a network id set in the inspector and serialized with the object, which the registry
 * registers at start.
 */
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    [HelpURL("https://wiki.example/spaces/docs/pages/PersistentNetworkIdentity")]
    [ExecuteInEditMode]
    public class PersistentNetworkIdentity : MonoBehaviour
    {
        [SerializeField]
        private uint _networkIdentity;

        public uint NetworkIdentity => _networkIdentity;
    }
}
