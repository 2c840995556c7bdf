// Stand-in for Unity's camera enums (core module): CameraClearFlags, DepthTextureMode, TransparencySortMode, RenderingPath, CameraType, StereoTargetEyeMask.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2, CustomAxis = 3 }

    public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }

    [Flags]
    public enum CameraType { Game = 1, SceneView = 2, Preview = 4, VR = 8, Reflection = 16 }

    [Flags]
    public enum StereoTargetEyeMask { None = 0, Left = 1, Right = 2, Both = 3 }
}
