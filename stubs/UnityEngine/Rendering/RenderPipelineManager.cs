// Stand-in for Unity's UnityEngine.Rendering.RenderPipelineManager (core module): frame/camera rendering events; the player renders no frames, so they are never raised.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public static class RenderPipelineManager
    {
        public static RenderPipeline currentPipeline { get; internal set; }

        public static event Action<ScriptableRenderContext, Camera[]> beginFrameRendering;
        public static event Action<ScriptableRenderContext, Camera[]> endFrameRendering;
        public static event Action<ScriptableRenderContext, List<Camera>> beginContextRendering;
        public static event Action<ScriptableRenderContext, List<Camera>> endContextRendering;
        public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;
        public static event Action activeRenderPipelineTypeChanged;
        public static event Action activeRenderPipelineCreated;
        public static event Action activeRenderPipelineDisposed;
    }
}
