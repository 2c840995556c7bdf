/*
 * Holds the sprites that hierarchy rows use as type icons for the different root elements.
 */
namespace CalriNia.ARES.Systems.Hierarchy
{
    using UnityEngine;

    public class ElementTypeIconContainer : MonoBehaviour
    {
        public Sprite SpaceRoot;
        public Sprite SpaceTools;
        public Sprite AnnotationRoot;
        public Sprite MeasurementRoot;
        public Sprite HandCaptureRoot;
        public Sprite SpaceObjectsRoot;
    }
}
