/*
 * Snapshot of a cross-section object: at construction, copies the transform's local position,
 * rotation and scale into TransformInfo, along with the section type and a UI lock flag that is
 * false unless given.
 */
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.VeldeLin.Definitions.Transforms;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class CrossSectionData
    {
        public TransformInfo TransformInfo;
        public CrossSectionType CrossSectionType;
        public bool LockUi;

        public CrossSectionData(Transform transform, CrossSectionType crossSectionType, bool lockUi = false)
        {
            TransformInfo.LocalPosition = transform.localPosition;
            TransformInfo.LocalRotation = transform.localRotation;
            TransformInfo.LocalScale = transform.localScale;
            CrossSectionType = crossSectionType;
            LockUi = lockUi;
        }
    }
}
