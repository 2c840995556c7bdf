/*
 * Keeps a user name and a salted SHA-256 hash of a password, and checks later passwords by hashing
 * them the same way and comparing the two strings. Both values are written and read as XML
 * attributes, so the base class can serialize them. The stored hash, not the password, is handed
 * as the key to caller-supplied encryption and decryption functions. Data encrypted through one
 * instance can therefore be decrypted only through an instance holding the same hash. The empty
 * constructor leaves both values null until DeserializePropertyAttributes fills them.
 */
using System;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Object = System.Object;

namespace CalriNia.Services.UserManagementService
{
    /// <summary>
    /// A localized users account credentials
    /// </summary>
    public class BaseCalriNiaCredentials : BaseCalriNiaUserAccountProperty, ICalriNiaUserCredentials
    {
        /// <summary>
        /// Fixed salt to use for the key phrase hashing
        /// </summary>
        private const string KEY_SALT = "YOUR_KEY_SALT";
        /// <summary>
        /// The unique id of an account
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// The SHA256 hash of the initial password
        /// </summary>
        private string _keyPhrase { get; set; }
        
        /// <summary>
        /// Default constructor. Hashes the key phrase using SHA256. 
        /// </summary>
        /// <param name="userName">The unique id of the account</param>
        /// <param name="keyPhrase">The password to hash</param>
        public BaseCalriNiaCredentials(string userName, string keyPhrase)
        {
            UserName = userName;
            // The salt is appended after the key phrase before hashing. CheckPassword must append
            // it in the same order, or no password will ever match.
            _keyPhrase = UserAccountSerializer.ComputeSha256Hash(keyPhrase + KEY_SALT);
        }

        /// <summary>
        /// Empty constructor for the serializer
        /// </summary>
        public BaseCalriNiaCredentials()
        {
        }
        
        /// <summary>
        /// Checks if the given password is valid
        /// </summary>
        public bool CheckPassword(string password)
        {
            // Matching is plain string equality between the freshly computed hash and the stored
            // one.
            if (UserAccountSerializer.ComputeSha256Hash(password + KEY_SALT) == _keyPhrase)
            {
                return true;
            }
            return false;
        }
        
        protected override Object[] SerializePropertyAttributes()
        {
            // These attribute names must match the ones read in DeserializePropertyAttributes.
            // Only the hash is written; the plain password never is.
            System.Xml.Linq.XAttribute serializedUserName = new System.Xml.Linq.XAttribute("UserName", UserName);
            System.Xml.Linq.XAttribute serializedKeyPhrase = new System.Xml.Linq.XAttribute("KeyPhrase", _keyPhrase);
            return new object[] { serializedUserName, serializedKeyPhrase };
        }

        public override void DeserializePropertyAttributes(string serializedProperty)
        {
            // The string must parse as a single XML element. If either attribute is missing,
            // Attribute returns null and reading Value throws a NullReferenceException.
            System.Xml.Linq.XElement propertyxml = System.Xml.Linq.XElement.Parse(serializedProperty);

            System.Xml.Linq.XAttribute serializedUserName = propertyxml.Attribute("UserName");
            System.Xml.Linq.XAttribute serializedKeyPhrase = propertyxml.Attribute("KeyPhrase");

            UserName = serializedUserName.Value;
            // The stored hash is taken as is, not hashed again, so CheckPassword keeps matching
            // the original password.
            _keyPhrase = serializedKeyPhrase.Value;
        }

        public byte[] EncryptInternally(EncryptionFunction encryptionFunction, byte[] dataToEncrypt)
        {
            // The key is the hash string, so every caller passing the same function gets output
            // tied to this password.
            return encryptionFunction.Invoke(dataToEncrypt, _keyPhrase);
        }

        public bool TryDecryptInternally(DecryptionFunction decryptionFunction, byte[] cryptBytes, out byte[] decodedBytes)
        {
            // Both the success flag and the decoded bytes come straight from the supplied
            // function.
            return decryptionFunction.Invoke(cryptBytes, _keyPhrase, out decodedBytes);
        }
    }
}
