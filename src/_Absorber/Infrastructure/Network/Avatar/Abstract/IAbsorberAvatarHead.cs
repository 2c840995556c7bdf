using UnityEngine;

namespace _Absorber.Infrastructure.Network.Avatar.Abstract
{
    /// <summary>
    /// A networked avatar head, known by the root transform of the head.
    /// </summary>
    public interface IAbsorberAvatarHead
    {
        Transform HeadRoot { get; }
    }
}
