// Stand-in for Unity's UnityEngine.Rendering.CommandBuffer (core module): records nothing (no GPU); calls are accepted and ignored.
using System;

namespace UnityEngine.Rendering
{
    public class CommandBuffer : IDisposable
    {
        public CommandBuffer() { }

        public string name { get; set; }
        public int sizeInBytes => 0;

        public void Clear() { }
        public void Release() { }
        public void Dispose() { }
        public void Blit(Texture source, RenderTargetIdentifier dest) { }
        public void Blit(Texture source, RenderTargetIdentifier dest, Material mat) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) { }
        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat, int pass) { }
        public void SetRenderTarget(RenderTargetIdentifier rt) { }
        public void CopyTexture(RenderTargetIdentifier src, RenderTargetIdentifier dst) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) { }
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) { }
        public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass, MaterialPropertyBlock properties) { }
        public void DrawRenderer(Renderer renderer, Material material) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex) { }
        public void DrawRenderer(Renderer renderer, Material material, int submeshIndex, int shaderPass) { }
        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices) { }
        public void DrawMeshInstanced(Mesh mesh, int submeshIndex, Material material, int shaderPass, Matrix4x4[] matrices, int count, MaterialPropertyBlock properties) { }
        /// <summary>
        /// The SetGlobal calls set the shader global at once through Shader, unlike Unity, where
        /// the value is only recorded and takes effect when the command buffer executes; the
        /// SetGlobalTexture overloads below are ignored.
        /// </summary>
        public void SetGlobalFloat(string name, float value) => Shader.SetGlobalFloat(name, value);
        public void SetGlobalFloat(int nameID, float value) => Shader.SetGlobalFloat(nameID, value);
        public void SetGlobalVector(string name, Vector4 value) => Shader.SetGlobalVector(name, value);
        public void SetGlobalVector(int nameID, Vector4 value) => Shader.SetGlobalVector(nameID, value);
        public void SetGlobalColor(string name, Color value) => Shader.SetGlobalColor(name, value);
        public void SetGlobalMatrix(string name, Matrix4x4 value) => Shader.SetGlobalMatrix(name, value);
        public void SetGlobalTexture(string name, RenderTargetIdentifier value) { }
        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) { }
        public void GetTemporaryRT(int nameID, int width, int height) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter) { }
        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer, FilterMode filter, RenderTextureFormat format) { }
        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc) { }
        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc, FilterMode filter) { }
        public void ReleaseTemporaryRT(int nameID) { }
        public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) { }
        public void SetViewport(Rect pixelRect) { }
        public void EnableShaderKeyword(string keyword) { }
        public void DisableShaderKeyword(string keyword) { }
        public void SetComputeBufferParam(ComputeShader computeShader, int kernelIndex, string name, ComputeBuffer buffer) { }
        public void SetComputeIntParam(ComputeShader computeShader, string name, int val) { }
        public void SetComputeFloatParam(ComputeShader computeShader, string name, float val) { }
        public void DispatchCompute(ComputeShader computeShader, int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { }
        public void BeginSample(string name) { }
        public void EndSample(string name) { }
        /// <summary>
        /// The callback is dropped and never runs, unlike Unity, which calls it once the GPU copy
        /// completes.
        /// </summary>
        public void RequestAsyncReadback(ComputeBuffer src, Action<AsyncGPUReadbackRequest> callback) { }
    }

    public struct RenderTargetIdentifier
    {
        readonly int m_NameID;
        readonly Texture m_Texture;
        readonly BuiltinRenderTextureType m_Type;

        public RenderTargetIdentifier(BuiltinRenderTextureType type) { m_Type = type; m_NameID = -1; m_Texture = null; }
        public RenderTargetIdentifier(string name) { m_NameID = Shader.PropertyToID(name); m_Texture = null; m_Type = BuiltinRenderTextureType.PropertyName; }
        public RenderTargetIdentifier(int nameID) { m_NameID = nameID; m_Texture = null; m_Type = BuiltinRenderTextureType.PropertyName; }
        /// <summary>
        /// Every texture gets type None here, unlike Unity, which marks a RenderTexture as
        /// RenderTexture and any other texture as BindableTexture, and keeps None only for null.
        /// </summary>
        public RenderTargetIdentifier(Texture tex) { m_Texture = tex; m_NameID = -1; m_Type = BuiltinRenderTextureType.None; }

        public static implicit operator RenderTargetIdentifier(BuiltinRenderTextureType type) => new RenderTargetIdentifier(type);
        public static implicit operator RenderTargetIdentifier(string name) => new RenderTargetIdentifier(name);
        public static implicit operator RenderTargetIdentifier(int nameID) => new RenderTargetIdentifier(nameID);
        public static implicit operator RenderTargetIdentifier(Texture tex) => new RenderTargetIdentifier(tex);
    }

    public enum BuiltinRenderTextureType
    {
        PropertyName = -4, BufferPtr = -3, RenderTexture = -2, BindableTexture = -1, None = 0, CurrentActive = 1,
        CameraTarget = 2, Depth = 3, DepthNormals = 4, ResolvedDepth = 5, PrepassNormalsSpec = 7, PrepassLight = 8,
        PrepassLightSpec = 9, GBuffer0 = 10, GBuffer1 = 11, GBuffer2 = 12, GBuffer3 = 13, Reflections = 14, MotionVectors = 15
    }
}
