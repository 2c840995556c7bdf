namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// Called with the newly created credentials of an account.
    /// </summary>
    public delegate void CredentialsCreatedCallback(ICalriNiaUserCredentials newCredentials);
}
