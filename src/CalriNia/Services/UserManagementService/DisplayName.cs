/*
 * An account property that holds a display name as a DisplayName XML attribute. It is filled
 * either from a container or by DeserializePropertyAttributes.
 */
using System.Xml.Linq;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    public class DisplayName : BaseCalriNiaUserAccountProperty, IDisplayNameUserAccountProperty
    {
        public string Property { get => _displayName; set => _displayName = value; }
        /// <summary>
        /// The name starts empty rather than null, so an instance made by the parameterless
        /// constructor can still be serialized.
        /// </summary>
        protected string _displayName = "";

        public DisplayName(DisplayNamePropertyContainer propertyContainer) : base(propertyContainer)
        {
            _displayName = propertyContainer.DisplayName;
        }

        public DisplayName() { }

        protected override object[] SerializePropertyAttributes()
        {
            var serializedDisplayName = new XAttribute("DisplayName", _displayName);
            return new object[] { serializedDisplayName };
        }

        public override void DeserializePropertyAttributes(string serializedProperty)
        {
            XElement element = XElement.Parse(serializedProperty);
            // If the attribute is missing, Attribute returns null and reading Value throws.
            var displayNameValue = element.Attribute("DisplayName");
            _displayName = displayNameValue.Value;
        }
    }
}
