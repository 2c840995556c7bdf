// Stand-in for Unity's UnityEngine.XR.MeshVertexAttributes: vertex data a generated mesh carries.
using System;

namespace UnityEngine.XR
{
    [Flags]
    public enum MeshVertexAttributes
    {
        None = 0,
        Normals = 1 << 0,
        Tangents = 1 << 1,
        UVs = 1 << 2,
        Colors = 1 << 3,
    }
}
