/*
 * Plain data holder for one tracking reference: its manipulation info, start transform and
 * GameObject, plus the tracking root's start transform and its original and helper parents.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class TrackingReferenceDescription
    {
        public ManipulationObjectInformation TrackingRefManipulationInfo;
        public TransformInfo StartTransformInformation; 
        public GameObject TrackingReferenceGo;
        
        public TransformInfo TrackingRootStartingTransformInfo;
        public Transform TrackingRootGoOrigParent;
        public Transform TrackingRootGoHelperParent;
    }
}
