// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Extensions mesh checks (model tracking SDK): a mesh must exist and be readable to be sent to the tracker.
using System;
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.Extensions
{
    public static class MeshFilterExtensions
    {
        /// <summary>Throws when the filter has no mesh or its mesh data cannot be read.</summary>
        public static void CheckSerializability(this MeshFilter meshFilter)
        {
            if (meshFilter == null) throw new ArgumentNullException(nameof(meshFilter));
            var mesh = meshFilter.sharedMesh;
            if (mesh == null) throw new InvalidOperationException($"MeshFilter '{meshFilter.name}' has no mesh.");
            if (!mesh.isReadable) throw new InvalidOperationException($"Mesh '{mesh.name}' is not readable, so it cannot be sent to VisionLib.");
        }
    }
}
