namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// Tries to decrypt the given bytes with the given pass phrase.
    /// </summary>
    public delegate bool DecryptionFunction(byte[] cryptBytes, string passPhrase, out byte[] decodedBytes);
}
