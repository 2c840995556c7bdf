/*
 * An account property that holds a display path, written and read as a FullDisplayPath XML
 * attribute. The icon, avatar and directory references derive from it and reuse this storage and
 * serialization.
 */
using System.Xml.Linq;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class UserAssetReference : BaseCalriNiaUserAccountProperty, IAssetReferenceUserAccountProperty
    {
        protected string _assetReferenceFullDisplayPath;

        /// <summary>
        /// This is read-only from outside; the path changes only through a constructor or
        /// DeserializePropertyAttributes.
        /// </summary>
        public string Property { get => _assetReferenceFullDisplayPath; }

        public UserAssetReference(AssetReferencePropertyContainer propertyContainer) : base(propertyContainer)
        {
            _assetReferenceFullDisplayPath = propertyContainer.AssetReferenceFullDisplayPath;
        }

        /// <summary>
        /// This constructor leaves the path null, and XAttribute rejects a null value. Such an
        /// instance must therefore be deserialized before it is serialized.
        /// </summary>
        public UserAssetReference() { }

        protected override object[] SerializePropertyAttributes()
        {
            var serializedAssetReferenceDisplayPath = new XAttribute("FullDisplayPath", _assetReferenceFullDisplayPath);
            return new object[] { serializedAssetReferenceDisplayPath };
        }

        public override void DeserializePropertyAttributes(string serializedProperty)
        {
            XElement element = XElement.Parse(serializedProperty);
            // If the FullDisplayPath attribute is missing, Attribute returns null and reading
            // Value throws.
            var avatarReference = element.Attribute("FullDisplayPath");
            _assetReferenceFullDisplayPath = avatarReference.Value;
        }
    }
}
