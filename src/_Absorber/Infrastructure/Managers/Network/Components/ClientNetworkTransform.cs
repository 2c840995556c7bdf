/*
 * A NetworkTransform that reports itself as not server-authoritative, so its owner drives the
 * transform; a NetworkTransformSync component is required alongside it.
 */
using Unity.Netcode.Components;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Components
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(NetworkTransformSync))]
    public class ClientNetworkTransform : NetworkTransform
    {
        protected override bool OnIsServerAuthoritative()
        {
            return false;
        }
    }
}
