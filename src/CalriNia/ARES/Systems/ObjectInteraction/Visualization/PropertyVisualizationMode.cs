/*
 * Serializable mode entry that extends BaseVisualizationMode with a type reference limited in the
 * inspector to IHierarchyElementProperty implementations, exposed read-only.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;
using CalriNia.VeldeLin.Definitions.HierarchyService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    [Serializable]
    public class PropertyVisualizationMode : BaseVisualizationMode
    {
        [SerializeField, Implements(typeof(IHierarchyElementProperty), TypeGrouping.ByNamespaceFlat)]
        private SystemType _property;

        public SystemType Property => _property;
    }
}
