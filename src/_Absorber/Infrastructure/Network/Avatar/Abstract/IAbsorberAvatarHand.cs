using UnityEngine;

namespace _Absorber.Infrastructure.Network.Avatar.Abstract
{
    /// <summary>
    /// A networked avatar hand: which hand it is, the wrist, palm and finger root transforms that
    /// drive the avatar's IK, its renderer and whether it is currently shown.
    /// </summary>
    public interface IAbsorberAvatarHand
    {
        public enum HandType
        {
            Left,
            Right
        }

        HandType Handedness { get; }
        Transform Wrist { get; }
        Transform Palm { get; }
        Transform ThumbRoot { get; }
        Transform IndexRoot { get; }
        Transform MiddleRoot { get; }
        Transform RingRoot { get; }
        Transform PinkyRoot { get; }
        Renderer HandRenderer { get; }
        bool CurrentRenderState { get; }
        Quaternion RotationOffset { get; }
    }
}
