namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// Encrypts the given bytes with the given pass phrase.
    /// </summary>
    public delegate byte[] EncryptionFunction(byte[] rawBytes, string passPhrase);
}
