/*
 * Configuration asset exposing two hierarchy tree profiles through the profile interface: a public
 * default one and a serialized private one for tools.
 */
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    [CreateAssetMenu(fileName = "CalriNiaHierarchyServiceConfiguration",
        menuName = "CalriNia/Services/Hierarchy Service/Hierarchy Service Configuration", order = 17)]
    public class CalriNiaHierarchyServiceConfiguration : BaseCalriNiaHierarchyServiceConfiguration
    {
        [SerializeField] private HierarchyTreeProfile _toolsHierarchyProfile;

        /// <summary>
        /// Returns the same object as the public field below, typed as the interface.
        /// </summary>
        public IHierarchyTreeProfile DefaultProfile =>
            DefaultHierarchyTreeProfile;

        public IHierarchyTreeProfile ToolsHierarchyTreeProfile =>
            _toolsHierarchyProfile;

        public HierarchyTreeProfile DefaultHierarchyTreeProfile;
    }
}
