// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.Native.ExtrinsicData (model tracking SDK): a camera pose as rotation and translation.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.API.Native
{
    public class ExtrinsicData
    {
        public ExtrinsicData(Quaternion rotation, Vector4 translation)
        {
            Rotation = rotation;
            Translation = translation;
        }

        public ExtrinsicData(Quaternion rotation, Vector3 translation) : this(rotation, new Vector4(translation.x, translation.y, translation.z, 0))
        {
        }

        public Quaternion Rotation { get; }
        public Vector4 Translation { get; }
    }
}
