// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.ClippingBox: clips renderers to a box (the transform's bounds).
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class ClippingBox : ClippingPrimitive
    {
        private int clipBoxSizeID;
        private int clipBoxInverseTransformID;

        protected override string Keyword => "_CLIPPING_BOX";

        protected override string ClippingSideProperty => "_ClipBoxSide";

        protected override void Initialize()
        {
            base.Initialize();
            clipBoxSizeID = Shader.PropertyToID("_ClipBoxSize");
            clipBoxInverseTransformID = Shader.PropertyToID("_ClipBoxInverseTransform");
        }

        protected override void UpdateShaderProperties(MaterialPropertyBlock materialPropertyBlock)
        {
            Vector3 halfSize = transform.lossyScale * 0.5f;
            materialPropertyBlock.SetVector(clipBoxSizeID, new Vector4(halfSize.x, halfSize.y, halfSize.z, 0f));
            materialPropertyBlock.SetMatrix(clipBoxInverseTransformID, Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse);
        }

        protected override void UpdateShaderProperties(Material material)
        {
            Vector3 halfSize = transform.lossyScale * 0.5f;
            material.SetVector(clipBoxSizeID, new Vector4(halfSize.x, halfSize.y, halfSize.z, 0f));
            material.SetMatrix(clipBoxInverseTransformID, Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse);
        }
    }
}
