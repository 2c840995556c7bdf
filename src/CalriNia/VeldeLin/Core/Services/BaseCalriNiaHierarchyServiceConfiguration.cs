/*
 * An asset that selects the IHierarchyService implementation type to instantiate at runtime.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/Hierarchy Service",
        fileName = "DefaultCalriNiaHierarchyServiceConfiguration", order = 17)]
    public class BaseCalriNiaHierarchyServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// TypeGrouping.None keeps the dropdown of IHierarchyService implementers flat.
        /// </summary>
        [Implements(typeof(IHierarchyService), TypeGrouping.None)]
        [SerializeField] [Tooltip("Hierarchy Service Class to instantiate at runtime.")]
        private SystemType _hierarchyServiceImplementation;
        
        /// <summary>
        /// The setter is private, so only this class and Unity serialization write the value.
        /// </summary>
        public SystemType HierarchyServiceImplementation { get => _hierarchyServiceImplementation; 
            private set => _hierarchyServiceImplementation = value; }
    }
}
