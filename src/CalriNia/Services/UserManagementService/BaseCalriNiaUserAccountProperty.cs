/*
 * Defines the common base for account properties and builds their XML string form.
 * SerializeUserAccountProperty puts two elements inside a "CompleteProperty" element. The "Type"
 * element holds the runtime type's assembly-qualified name, which records which concrete subclass
 * produced the data. The "Property" element is filled with whatever objects the subclass returns
 * from SerializePropertyAttributes. Subclasses implement that method and
 * DeserializePropertyAttributes as a matching pair.
 */
using System;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.UserManagementService;

namespace CalriNia.Services.UserManagementService
{
    /// <summary>
    /// Base class for all CalriNia user account property, e.g. credentials, application specific use configuration settings...  
    /// <br/> it is not recommended to use this class directly. use the interface if possible.
    /// </summary>
    public abstract class BaseCalriNiaUserAccountProperty : ICalriNiaUserAccountProperty
    {
        /// <summary>
        /// Serializes the attributes of the property in an array of serializable objects.
        /// </summary>
        protected abstract object[] SerializePropertyAttributes();
        
        /// <summary>
        /// Deserializes the property from the serialized string. Must be the reverse operation of the SerializePropertyAttributes() method.
        /// </summary>
        /// <param name="serializedProperty">The serialized property</param>
        public abstract void DeserializePropertyAttributes(string serializedProperty);
        
        #region Constructor
        
        /// <summary>
        /// Constructor if created from a custom property container
        /// </summary>
        /// <param name="propertyContainer">The container the property is created from</param>
        public BaseCalriNiaUserAccountProperty(BaseUserAccountPropertyContainer propertyContainer)
        {
        }

        /// <summary>
        /// Constructor for general creation
        /// </summary>
        public BaseCalriNiaUserAccountProperty()
        {
        }
        #endregion

        #region Used by internal serialization mechanism
        /// <summary>
        /// Serializes the user account property. You don't need to override this method, instead, override the SerializePropertyAttributes method.
        /// </summary>
        public virtual string SerializeUserAccountProperty()
        {
            Type propertyType = GetType();
            // GetType returns the runtime subclass, for example BaseCalriNiaCredentials, not this
            // abstract class.
            System.Xml.Linq.XAttribute serializedAssemblyName = new System.Xml.Linq.XAttribute("Assembly", propertyType.AssemblyQualifiedName);
            System.Xml.Linq.XElement serializedPropertyType = new System.Xml.Linq.XElement("Type", serializedAssemblyName);
            
            object[] propertyAttributes = SerializePropertyAttributes();
            // XAttribute objects in the array become attributes of Property, other objects become
            // child content, and null entries are skipped. For the credentials this gives
            // <Property UserName="..." KeyPhrase="..." />.
            System.Xml.Linq.XElement serializedProperty = new System.Xml.Linq.XElement("Property", propertyAttributes);
            
            System.Xml.Linq.XElement completeProperty = new System.Xml.Linq.XElement("CompleteProperty",serializedPropertyType, serializedProperty);
            // ToString produces indented XML text, not a single-line string.
            return completeProperty.ToString();
        }
        #endregion
    }
}
