namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// User account property: the kind of the account.
    /// </summary>
    public interface IAccountTypeUserAccountProperty : ICalriNiaUserAccountProperty<AccountType>
    {
    }
}
