namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// Kind of a user account. Normal is the standard account; Guest is the shared account used without a login.
    /// </summary>
    public enum AccountType
    {
        Normal,
        Guest
    }
}
