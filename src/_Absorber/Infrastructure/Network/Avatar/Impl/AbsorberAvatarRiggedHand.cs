using _Absorber.Infrastructure.Network.Avatar.Abstract;

namespace _Absorber.Infrastructure.Network.Avatar.Impl
{
    /// <summary>
    /// A hand of the rigged avatar: the joints the avatar's IK follows, its renderer and its networked render state, as
    /// AbsorberAvatarHand keeps them.
    /// </summary>
    public class AbsorberAvatarRiggedHand : AbsorberAvatarHand
    {
    }
}
