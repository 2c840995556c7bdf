// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.Native.SimilarityTransform (model tracking SDK): the pose of a tracked anchor.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.API.Native
{
    public class SimilarityTransform
    {
        private readonly bool _valid;

        public SimilarityTransform(bool valid, Quaternion rotation, Vector3 translation, float scale = 1f)
        {
            _valid = valid;
            Rotation = rotation;
            Translation = translation;
            Scale = scale;
        }

        public Quaternion Rotation { get; }
        public Vector3 Translation { get; }
        public float Scale { get; }

        public bool GetValid() => _valid;
    }
}
