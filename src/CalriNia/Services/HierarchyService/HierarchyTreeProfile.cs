using CalriNia.VeldeLin.Definitions.HierarchyService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// Profile to set up hierarchy tree properties
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/Services/Hierarchy Service/Hierarchy Tree Profile",
        fileName = "HierarchyTreeProfile.asset",
        order = 28)]
    public class HierarchyTreeProfile : ScriptableObject, IHierarchyTreeProfile
    {
        [SerializeField]
        private int _startIndex = 0;
        /// <summary>
        /// Start index used for id generation per tree type.
        /// </summary>
        public int StartIndex => _startIndex;

        [SerializeField]
        private int _range = 10;

        /// <summary>
        /// Range used for id generation per tree type. 
        /// </summary>
        public int Range => _range;

        /// <summary>
        /// Tree properties, which are applied to the tree data class on initialization. 
        /// </summary>
        [Implements(typeof(IHierarchyElementProperty), TypeGrouping.ByNamespaceFlat)]
        public SystemType[] Properties;
        public SystemType[] PropertySystemTypes => Properties;

        private Type[] _propertyTypes;

        public Type[] PropertyTypes => GetPropertyTypes();

        /// <summary>
        /// Rebuilt only when the cache is empty or the array length changes; editing an entry in
        /// place keeps the old cached types.
        /// </summary>
        private Type[] GetPropertyTypes()
        {
            if (_propertyTypes == null || PropertySystemTypes.Length != _propertyTypes.Length)
            {
                _propertyTypes = new Type[PropertySystemTypes.Length];
                for (int i = 0; i < _propertyTypes.Length; i++)
                {
                    // SystemType converts implicitly to Type.
                    _propertyTypes[i] = PropertySystemTypes[i];
                }
            }
            return _propertyTypes;
        }
    }
}
