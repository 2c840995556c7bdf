// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Details.ModelTransform (model tracking SDK): a pose in Unity space made from a tracking result.
using UnityEngine;
using Visometry.VisionLib.SDK.Core.API.Native;

namespace Visometry.VisionLib.SDK.Core.Details
{
    public struct ModelTransform
    {
        public Quaternion r;
        public Vector3 t;
        public Vector3 s;

        public ModelTransform(Transform transform)
        {
            r = transform.rotation;
            t = transform.position;
            s = transform.localScale;
        }

        /// <summary>Converts the right-handed VisionLib pose into Unity's left-handed space (X mirrored).</summary>
        public ModelTransform(SimilarityTransform transform)
        {
            var q = transform.Rotation;
            r = new Quaternion(q.x, -q.y, -q.z, q.w);
            var p = transform.Translation;
            t = new Vector3(-p.x, p.y, p.z);
            s = Vector3.one * transform.Scale;
        }
    }
}
