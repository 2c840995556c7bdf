using System.Collections.Generic;

namespace CalriNia.Ares.Pro.Omniverse
{
    /// <summary>
    /// Seralization helper class to group all saved passwords for a single server.
    /// </summary>
    [System.Serializable]
    internal class PerServerCredentials
    {
        /// <summary>
        /// Initialized empty so a server entry deserialized without either list still has one.
        /// </summary>
        public List<string> userNames = new();
        public List<string> encryptedPasswordData = new();
    }
}
