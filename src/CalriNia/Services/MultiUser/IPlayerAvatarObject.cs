namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// An object spawned with a player's avatar that gets the avatar handed over.
    /// </summary>
    public interface IPlayerAvatarObject
    {
        void Initialize(CalriNiaMultiUserAvatar player);
    }
}
