namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// The credentials of a user account. The key phrase never leaves the credentials: encryption with it is done internally.
    /// </summary>
    public interface ICalriNiaUserCredentials : ICalriNiaUserAccountProperty
    {
        /// <summary>
        /// The unique id of an account
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Checks if the given password is valid
        /// </summary>
        bool CheckPassword(string password);

        byte[] EncryptInternally(EncryptionFunction encryptionFunction, byte[] dataToEncrypt);

        bool TryDecryptInternally(DecryptionFunction decryptionFunction, byte[] cryptBytes, out byte[] decodedBytes);
    }
}
