/*
 * Applies an import orientation and a unit-ratio scale with handedness and mirror flips to an
 * imported object's transform, either on top of its current values or replacing them. Both methods
 * fail with an ImportException when the object is missing.
 */
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport
{
    public class CADImportSettings : CustomImportServiceSettings
    {
        public readonly Quaternion Orientation;

        public Vector2 Scale { get; set; }
        public readonly bool LeftHanded;
        public readonly Vector3 MirrorAxis;

        public CADImportSettings(Quaternion orientation, Vector2 scale, bool leftHanded, Vector3 mirrorAxis)
        {
            Orientation = orientation;
            Scale = scale;
            LeftHanded = leftHanded;
            MirrorAxis = mirrorAxis;
        }

        public override bool TryExecuteSettings(GameObject result, out ImportException exception)
        {
            if (!result)
            {
                exception = new ImportException(ErrorCode.Default, "Can't execute settings");
                return false;
            }

            // Post-multiplied, so Orientation is applied in the object's local frame after its
            // current rotation.
            result.transform.rotation *= Orientation;

            Vector3 scale = result.transform.localScale;
            // The uniform factor is Scale.x / Scale.y, or 1 when Scale.y is zero. Scale (1, 1000)
            // turns a (1,1,1) local scale into 0.001 on each axis.
            scale *= Scale.y == 0 ? 1 : Scale.x / Scale.y;
            // A right-handed setting negates x, so with MirrorAxis (1,1,1) that example ends at
            // (-0.001, 0.001, 0.001). A zero MirrorAxis component collapses its axis.
            scale.x *= LeftHanded ? 1 : -1;
            scale = Vector3.Scale(scale, MirrorAxis);
            result.transform.localScale = scale;


            exception = null;
            return true;
        }

        public override bool TryExecuteSettingsAndOverrideValues(GameObject result, out ImportException exception)
        {
            if (!result)
            {
                exception = new ImportException(ErrorCode.Default, "Can't execute settings");
                return false;
            }

            // Replaces the rotation and ignores the current scale, so repeated calls give the same
            // result, while TryExecuteSettings compounds.
            result.transform.rotation = Orientation; 
            
            Vector3 scale = result.transform.localScale;
            scale = Vector3.one * (Scale.y == 0 ? 1 : Scale.x / Scale.y);
            scale.x *= LeftHanded ? 1 : -1;
            scale = Vector3.Scale(scale, MirrorAxis);
            result.transform.localScale = scale;
            
            exception = null;
            return true;
        }
    }
}
