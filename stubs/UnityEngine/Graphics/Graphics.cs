// Stand-in for Unity's UnityEngine.Graphics (core module): draw calls draw nothing; Blit and CopyTexture copy pixels between CPU textures.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Graphics
    {
        public static RenderBuffer activeColorBuffer => default;
        public static RenderBuffer activeDepthBuffer => default;
        public static GraphicsTier activeTier { get; set; } = GraphicsTier.Tier3;
        public static bool preserveFramebufferAlpha => false;

        /// <summary>
        /// Every Blit overload leaves dest untouched here; Unity copies source into dest, through
        /// the material's shader when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static void Blit(Texture source, Material mat, int pass) { }
        public static void Blit(Texture source, RenderTexture dest, Vector2 scale, Vector2 offset) { }
        public static void Blit(Texture source, RenderTexture dest, int sourceDepthSlice, int destDepthSlice) { }

        public static void CopyTexture(Texture src, Texture dst)
        {
            // Copies only between Texture2D objects of equal size and silently does nothing
            // otherwise; Unity also copies render textures and reports mismatched sizes or formats
            // as an error.
            if (src is Texture2D s && dst is Texture2D d && s.width == d.width && s.height == d.height)
                d.SetPixels32(s.GetPixels32());
        }

        /// <summary>
        /// The element and mip arguments are ignored here, so the whole top level is copied; Unity
        /// copies just that slice or mip.
        /// </summary>
        public static void CopyTexture(Texture src, int srcElement, Texture dst, int dstElement) => CopyTexture(src, dst);
        public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip) => CopyTexture(src, dst);

        public static void CopyTexture(Texture src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture dst, int dstElement, int dstMip, int dstX, int dstY)
        {
            if (src is Texture2D s && dst is Texture2D d)
                d.SetPixels(dstX, dstY, srcWidth, srcHeight, s.GetPixels(srcX, srcY, srcWidth, srcHeight));
        }

        /// <summary>
        /// Copies only as CopyTexture does and always returns true; Unity converts between
        /// differing sizes and formats on the GPU.
        /// </summary>
        public static bool ConvertTexture(Texture src, Texture dst) { CopyTexture(src, dst); return true; }

        /// <summary>
        /// ExecuteCommandBuffer and its async form run no commands here; Unity executes the
        /// buffer's recorded commands.
        /// </summary>
        public static void ExecuteCommandBuffer(CommandBuffer buffer) { }
        public static void ExecuteCommandBufferAsync(CommandBuffer buffer, ComputeQueueType queueType) { }

        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer, Camera camera, int submeshIndex) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows = true, Transform probeAnchor = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix, int materialIndex) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties, ShadowCastingMode castShadows, bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, System.Collections.Generic.List<Matrix4x4> matrices) { }
        public static void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, System.Collections.Generic.List<Matrix4x4> matrices, MaterialPropertyBlock properties) { }
        public static void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, Bounds bounds, ComputeBuffer bufferWithArgs, int argsOffset = 0, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes) { }
        public static void DrawMeshInstancedProcedural(Mesh mesh, int submeshIndex, Material material, Bounds bounds, int count, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0, Camera camera = null, LightProbeUsage lightProbeUsage = LightProbeUsage.BlendProbes) { }
        public static void DrawProcedural(Material material, Bounds bounds, MeshTopology topology, int vertexCount, int instanceCount = 1, Camera camera = null, MaterialPropertyBlock properties = null, ShadowCastingMode castShadows = ShadowCastingMode.On, bool receiveShadows = true, int layer = 0) { }
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void RenderMesh(in RenderParams rparams, Mesh mesh, int submeshIndex, Matrix4x4 objectToWorld, Matrix4x4? prevObjectToWorld = null) { }
        public static void RenderMeshInstanced<T>(in RenderParams rparams, Mesh mesh, int submeshIndex, T[] instanceData, int instanceCount = -1, int startInstance = 0) where T : unmanaged { }
        public static void RenderMeshInstanced<T>(in RenderParams rparams, Mesh mesh, int submeshIndex, System.Collections.Generic.List<T> instanceData, int instanceCount = -1, int startInstance = 0) where T : unmanaged { }
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
        public static void SetRandomWriteTarget(int index, RenderTexture uav) { }
        public static void ClearRandomWriteTargets() { }
        public static GraphicsFence CreateGraphicsFence(GraphicsFenceType fenceType, SynchronisationStageFlags stage) => default;
        public static void WaitOnAsyncGraphicsFence(GraphicsFence fence) { }
    }

    public struct RenderBuffer
    {
        public System.IntPtr GetNativeRenderBufferPtr() => System.IntPtr.Zero;
    }

    public struct RenderParams
    {
        public RenderParams(Material mat)
        {
            material = mat;
            layer = 0;
            renderingLayerMask = 1;
            rendererPriority = 0;
            worldBounds = new Bounds(Vector3.zero, Vector3.zero);
            camera = null;
            motionVectorMode = MotionVectorGenerationMode.Camera;
            reflectionProbeUsage = ReflectionProbeUsage.Off;
            matProps = null;
            shadowCastingMode = ShadowCastingMode.Off;
            receiveShadows = false;
            lightProbeUsage = LightProbeUsage.Off;
            lightProbeProxyVolume = null;
        }

        public int layer { get; set; }
        public uint renderingLayerMask { get; set; }
        public int rendererPriority { get; set; }
        public Bounds worldBounds { get; set; }
        public Camera camera { get; set; }
        public MotionVectorGenerationMode motionVectorMode { get; set; }
        public ReflectionProbeUsage reflectionProbeUsage { get; set; }
        public Material material { get; set; }
        public MaterialPropertyBlock matProps { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public LightProbeUsage lightProbeUsage { get; set; }
        public Object lightProbeProxyVolume { get; set; }
    }
}
