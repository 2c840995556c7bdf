namespace _Absorber.Infrastructure.Network.Avatar.Abstract
{
    /// <summary>
    /// A user's networked avatar, made of a head and a left and right hand.
    /// </summary>
    public interface IAbsorberAvatar
    {
        IAbsorberAvatarHead AvatarHead { get; }
        IAbsorberAvatarHand AvatarLeftHand { get; }
        IAbsorberAvatarHand AvatarRightHand { get; }
    }
}
