/*
 * Computes where a toolbox entry's model should sit and how large it should be for display. Its
 * bounds are fitted into a unit cube, and then any non-zero desktop overrides from the item data
 * are applied. The preview variant adds a fixed yaw on top.
 */
using JetBrains.Annotations;
using UnityEngine;
namespace _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry
{
    public static class ToolBoxItemDataExtensions
    {
        public static bool TryGetModelPositioning(this ToolBoxEntrySO entrySo,
            out Vector3 localPosition,
            out Quaternion localRotation,
            out Vector3 localScale)
        {
            localPosition = Vector3.zero;
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
            if (entrySo.GetItemData() is not {} toolbox)
            {
                return false;
            }
            if (entrySo.GetBlueprint() is not {} blueprint)
            {
                return false;
            }
            // The scale is the smallest reciprocal of the three axes, so the largest axis becomes
            // 1. For example, size (2, 4, 1) gives min(0.5, 0.25, 1) = 0.25. A zero axis divides
            // to infinity, so it never wins over a non-zero one.
            var adjustAspectRatio = Mathf.Min((1/blueprint.ModelData.ModelBounds.Size.x),
                (1/blueprint.ModelData.ModelBounds.Size.y),
                (1/blueprint.ModelData.ModelBounds.Size.z));
            
            // This moves the bounds centre onto the origin at the new scale. For example, centre
            // (0, 2, 0) at scale 0.25 becomes (0, -0.5, 0).
            localPosition = -blueprint.ModelData.ModelBounds.Center * adjustAspectRatio;
            localScale = Vector3.one * adjustAspectRatio;
            // A zero vector means no override, so each field replaces the computed value only when
            // it is non-zero.
            if (!Mathf.Approximately(toolbox.DesktopOverrideTransformLocalData.LocalPosition.sqrMagnitude,0))
            {
                localPosition = toolbox.DesktopOverrideTransformLocalData.LocalPosition;
            }
            if (!Mathf.Approximately(toolbox.DesktopOverrideTransformLocalData.LocalScale.sqrMagnitude,0))
            {
                localScale = toolbox.DesktopOverrideTransformLocalData.LocalScale;
            }
            if (!Mathf.Approximately(toolbox.DesktopOverrideTransformLocalData.LocalRotation.sqrMagnitude,0))
            {
                localRotation = Quaternion.Euler(toolbox.DesktopOverrideTransformLocalData.LocalRotation);
            }
            return true;
        }

        private static readonly Quaternion RotOffset = Quaternion.Euler(0, 200, 0); //Arbitrary but easy on the eye.
        
        public static bool TryGetModelPreviewPositioning(this ToolBoxEntrySO entrySo,
            out Vector3 localPosition,
            out Quaternion localRotation,
            out Vector3 localScale)
        {
            localPosition = Vector3.zero;
            localRotation = Quaternion.identity;
            localScale = Vector3.one;
            // The yaw is post-multiplied, so it turns the model about its own axes before the
            // positioning rotation applies.
            if(!TryGetModelPositioning(entrySo, out localPosition, out localRotation, out localScale))
            {
                return false;
            }
            
            //Static mod just to make the preview slightly more interesting (and arbitrary)
            localRotation *= RotOffset;
            return true;
        }
    }
}
