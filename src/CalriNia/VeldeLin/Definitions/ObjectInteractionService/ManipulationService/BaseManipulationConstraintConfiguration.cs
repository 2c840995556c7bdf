/*
 * Serializable asset base for one manipulation constraint. The inspector picks a concrete
 * IManipulationConstraint type, and Active lets the asset stay configured while the constraint is
 * switched off.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public abstract class BaseManipulationConstraintConfiguration : ScriptableObject
    {
        [Tooltip("Implementation of IManipulationConstraint to be used for this configuration")]
        [Implements(typeof(IManipulationConstraint), TypeGrouping.ByNamespaceFlat)]
        public SystemType Type;
        
        [Tooltip("(De)Activate the use of this kind of constraint")]
        public bool Active = true;
    }
}
