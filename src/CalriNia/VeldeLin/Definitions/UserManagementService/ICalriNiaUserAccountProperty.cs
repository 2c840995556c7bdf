namespace CalriNia.VeldeLin.Definitions.UserManagementService
{
    /// <summary>
    /// A property of a user account (credentials, display name, ...) that can be stored with the account.
    /// </summary>
    public interface ICalriNiaUserAccountProperty
    {
        /// <summary>
        /// Serializes the user account property.
        /// </summary>
        string SerializeUserAccountProperty();

        /// <summary>
        /// Restores the property from its serialized attributes.
        /// </summary>
        void DeserializePropertyAttributes(string serializedProperty);
    }
}
