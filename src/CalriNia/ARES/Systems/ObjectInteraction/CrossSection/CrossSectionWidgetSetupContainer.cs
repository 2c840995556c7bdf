/*
 * Plain data holding the type, group, detach distance and spawn pose and scales that a widget
 * reads in Initialize, Update and ResetWidgetState.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionWidgetSetupContainer
    {
        public CrossSectionType Type;
        public CrossSectionGroupType GroupType; 
        
        public float Distance;
        public Vector3 StartLocalPosition;
        public Quaternion StartLocalRotation;
        public Vector3 StartLocalScalation;
        public Vector3 AdditionalDetachLocalScalation;
    }
}
