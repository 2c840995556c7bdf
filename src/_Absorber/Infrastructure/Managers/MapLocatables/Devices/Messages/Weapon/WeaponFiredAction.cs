namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Weapon
{
    /// <summary>
    /// Values of the weapon model animator's integer "Action" parameter.
    /// </summary>
    public enum WeaponFiredAction
    {
        None = 0,
        Fire = 1
    }
}
