namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Which parts of an avatar are shown as active: the whole avatar or only its controllers.
    /// </summary>
    public enum AvatarActiveState
    {
        All,
        Controller
    }
}
