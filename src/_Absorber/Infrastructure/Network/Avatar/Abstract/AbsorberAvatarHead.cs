/*
 * Networked avatar head that exposes its inspector-assigned head root transform through
 * IAbsorberAvatarHead.
 */
using _Absorber.Core.Network.Utils;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.Avatar.Abstract
{
    public class AbsorberAvatarHead : AbsNetworkBehaviour, IAbsorberAvatarHead
    {
        [SerializeField] private Transform headRoot;
        public Transform HeadRoot => headRoot;
    }
}
