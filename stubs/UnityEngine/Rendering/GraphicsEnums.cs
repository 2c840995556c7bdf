// Stand-in for Unity's rendering enums (core module): GraphicsTier, ComputeQueueType, GraphicsFenceType, SynchronisationStageFlags, GraphicsDeviceType, CompareFunction, BlendMode, CullMode, RenderQueue, CameraEvent, ColorWriteMask, StencilOp, DefaultReflectionMode, AmbientMode.
using System;

namespace UnityEngine.Rendering
{
    public enum GraphicsTier { Tier1 = 0, Tier2 = 1, Tier3 = 2 }

    public enum ComputeQueueType { Default = 0, Background = 1, Urgent = 2 }

    public enum GraphicsFenceType { AsyncQueueSynchronisation = 0, CPUSynchronisation = 1 }

    [Flags]
    public enum SynchronisationStageFlags { VertexProcessing = 1, PixelProcessing = 2, ComputeProcessing = 4, AllGPUOperations = 7 }

    public struct GraphicsFence
    {
        /// <summary>
        /// Fixed true here, unlike Unity, where passed stays false until the GPU has reached the
        /// fence.
        /// </summary>
        public bool passed => true;
    }

    public enum GraphicsDeviceType
    {
        OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, PlayStation3 = 3, Null = 4, Xbox360 = 6, OpenGLES2 = 8, OpenGLES3 = 11,
        PlayStationVita = 12, PlayStation4 = 13, XboxOne = 14, PlayStationMobile = 15, Metal = 16, OpenGLCore = 17,
        Direct3D12 = 18, N3DS = 19, Vulkan = 21, Switch = 22, XboxOneD3D12 = 23, GameCoreXboxOne = 24, GameCoreXboxSeries = 25,
        PlayStation5 = 26, PlayStation5NGGC = 27, WebGPU = 28
    }

    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }

    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }

    public enum CullMode { Off = 0, Front = 1, Back = 2 }

    public enum RenderQueue { Background = 1000, Geometry = 2000, AlphaTest = 2450, GeometryLast = 2500, Transparent = 3000, Overlay = 4000 }

    public enum CameraEvent
    {
        BeforeDepthTexture = 0, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer,
        BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffectsOpaque,
        AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha, BeforeImageEffects, AfterImageEffects,
        AfterEverything, BeforeReflections, AfterReflections, BeforeHaloAndLensFlares, AfterHaloAndLensFlares
    }

    [Flags]
    public enum ColorWriteMask { Alpha = 1, Blue = 2, Green = 4, Red = 8, All = 15 }

    public enum StencilOp { Keep = 0, Zero = 1, Replace = 2, IncrementSaturate = 3, DecrementSaturate = 4, Invert = 5, IncrementWrap = 6, DecrementWrap = 7 }

    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }

    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
