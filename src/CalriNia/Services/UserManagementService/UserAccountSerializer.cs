/*
 * Converts a user account to UTF-8 XML bytes and back. SerializeUserAccount writes a UserAccount
 * root containing Credentials, Signature and one element per entry in the account's property
 * dictionary. DeserializeUserAccount reverses this: it rebuilds the credentials, then builds the
 * account by reflection from them and the signature. It then restores each requested property
 * type, creating each instance from the type name stored inside its property XML.
 * ComputeSha256Hash is a separate helper that returns a lowercase hex digest.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml.Linq;

using CalriNia.VeldeLin.Definitions.UserManagementService;
using UnityEngine;

namespace CalriNia.Services.UserManagementService
{
    public static class UserAccountSerializer
    {
        public static byte[] SerializeUserAccount(ICalriNiaUserAccount userAccount)
        {
            List<XElement> userAccountChildren = new List<XElement>();

            // The deserializer reads this element's text and parses it as a separate XML document,
            // so the stored content must round-trip through Value.
            XElement credentials = new XElement("Credentials", userAccount.Credentials.SerializeUserAccountProperty());
            userAccountChildren.Add(credentials);
            XElement signature = new XElement("Signature", userAccount.Signature);
            userAccountChildren.Add(signature);

            Dictionary<Type, ICalriNiaUserAccountProperty> userAccountProperties = userAccount.UserAccountProperties;

            foreach(Type type in userAccountProperties.Keys)
            {
                // The element is named after the dictionary key's Type.Name, which is how
                // DeserializeUserAccount finds it again.
                XElement prop = new XElement(type.Name, userAccountProperties[type].SerializeUserAccountProperty());
                userAccountChildren.Add(prop);
            }

            XElement userAccountSerialized = new XElement("UserAccount", userAccountChildren.ToArray());

            var serializedUserAccountChars = userAccountSerialized.ToString();
            var serializedUserAccount = Encoding.UTF8.GetBytes(serializedUserAccountChars);

            return serializedUserAccount;
        }

        public static ICalriNiaUserAccount DeserializeUserAccount(byte[] decryptedData, Type userAccountType, List<Type> userAccountPropertyTypes)
        {
            string unencryptedXmlString = Encoding.UTF8.GetString(decryptedData);
            XDocument unencryptedXml = XDocument.Parse(unencryptedXmlString);
            XElement serializedUserAccount = unencryptedXml.Element("UserAccount");

            var serializedCredentials = serializedUserAccount.Element("Credentials").Value;
            var signature = serializedUserAccount.Element("Signature").Value;

            var credentials = (ICalriNiaUserCredentials)DeserializeProperty(serializedCredentials, typeof(ICalriNiaUserCredentials));
            // The account type must have a constructor taking credentials and signature, as
            // CalriNiaUserAccount does; otherwise Activator throws.
            var userAccount = (ICalriNiaUserAccount)Activator.CreateInstance(userAccountType, credentials, signature);

            // Only the supplied types are read, and stored elements not in the list are ignored.
            // If a listed type has no element, Element returns null and Value throws.
            foreach(Type type in userAccountPropertyTypes)
            {
                var serializedProperty = serializedUserAccount.Element(type.Name).Value;
                var deserializedProperty = DeserializeProperty(serializedProperty, type);

                // Indexer assignment adds or replaces, so any entry already present for this type
                // is overwritten.
                userAccount.UserAccountProperties[type] = deserializedProperty;
            }

            return userAccount;
        }

        private static ICalriNiaUserAccountProperty DeserializeProperty(string serializedUserAccountProperty)
        {
            return DeserializeProperty(serializedUserAccountProperty, typeof(ICalriNiaUserAccountProperty));
        }

        private static ICalriNiaUserAccountProperty DeserializeProperty(string serializedUserAccountProperty, Type expectedType)
        {
            XDocument propertyDoc = XDocument.Parse(serializedUserAccountProperty);
            XElement completeProperty = propertyDoc.Element("CompleteProperty");

            // The Assembly attribute holds a type name for Type.GetType, which either resolves it
            // or returns null.
            var type = completeProperty.Element("Type").Attribute("Assembly").Value;
            Type propertyType = Type.GetType(type);
            // The stored name decides which class gets created. It must be a property type and
            // also assignable to the expected type, for example ICalriNiaUserCredentials for the
            // credentials.
            if (propertyType == null
                || !typeof(ICalriNiaUserAccountProperty).IsAssignableFrom(propertyType)
                || !expectedType.IsAssignableFrom(propertyType))
            {
                throw new InvalidOperationException("The stored property type '" + type + "' is not a valid " + expectedType.Name + ".");
            }
            // This requires a public parameterless constructor, which each property class here
            // provides.
            ICalriNiaUserAccountProperty deserializedProperty = (ICalriNiaUserAccountProperty)Activator.CreateInstance(propertyType);

            var property = completeProperty.Element("Property");
            // The whole Property element is passed on, not just its attributes, and each class
            // reads its own attributes from it.
            var propertyClean = property.ToString();
            deserializedProperty.DeserializePropertyAttributes(propertyClean);

            return deserializedProperty;
        }

        public static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                var builder = new StringBuilder();
                // Each byte becomes two lowercase hex digits, for example 10 becomes "0a", so a
                // 32-byte hash gives 64 characters.
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
