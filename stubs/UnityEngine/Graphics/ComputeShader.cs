// Stand-in for Unity's UnityEngine.ComputeShader (core module): kernels by name and bound parameters kept as data; Dispatch runs nothing (no GPU).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class ComputeShader : Object
    {
        readonly List<string> m_Kernels = new List<string>();
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        /// <summary>
        /// An unknown name is added and given the next index here, while Unity throws for a kernel
        /// the shader lacks; HasKernel below likewise always says true.
        /// </summary>
        public int FindKernel(string name)
        {
            int i = m_Kernels.IndexOf(name);
            if (i >= 0) return i;
            m_Kernels.Add(name);
            return m_Kernels.Count - 1;
        }

        public bool HasKernel(string name) => true;

        /// <summary>
        /// Fixed at 8, 8, 1 here; Unity reads the kernel's declared thread group sizes.
        /// </summary>
        public void GetKernelThreadGroupSizes(int kernelIndex, out uint x, out uint y, out uint z) { x = 8; y = 8; z = 1; }

        /// <summary>
        /// Always false here, even for a kernel Unity would run.
        /// </summary>
        public bool IsSupported(int kernelIndex) => false;

        public void SetFloat(string name, float val) => m_Params[name] = val;
        public void SetFloat(int nameID, float val) => m_Params[Shader.IdToName(nameID)] = val;
        public void SetInt(string name, int val) => m_Params[name] = val;
        public void SetInt(int nameID, int val) => m_Params[Shader.IdToName(nameID)] = val;
        public void SetBool(string name, bool val) => m_Params[name] = val;
        public void SetBool(int nameID, bool val) => m_Params[Shader.IdToName(nameID)] = val;
        public void SetVector(string name, Vector4 val) => m_Params[name] = val;
        public void SetVector(int nameID, Vector4 val) => m_Params[Shader.IdToName(nameID)] = val;
        public void SetMatrix(string name, Matrix4x4 val) => m_Params[name] = val;
        public void SetMatrix(int nameID, Matrix4x4 val) => m_Params[Shader.IdToName(nameID)] = val;
        public void SetFloats(string name, params float[] values) => m_Params[name] = values;
        public void SetFloats(int nameID, params float[] values) => m_Params[Shader.IdToName(nameID)] = values;
        public void SetInts(string name, params int[] values) => m_Params[name] = values;
        public void SetInts(int nameID, params int[] values) => m_Params[Shader.IdToName(nameID)] = values;
        public void SetVectorArray(string name, Vector4[] values) => m_Params[name] = values;
        public void SetMatrixArray(string name, Matrix4x4[] values) => m_Params[name] = values;
        public void SetTexture(int kernelIndex, string name, Texture texture) => m_Params[kernelIndex + ":" + name] = texture;
        public void SetTexture(int kernelIndex, int nameID, Texture texture) => m_Params[kernelIndex + ":" + Shader.IdToName(nameID)] = texture;
        public void SetTexture(int kernelIndex, string name, RenderTexture texture, int mipLevel) => m_Params[kernelIndex + ":" + name] = texture;
        public void SetTextureFromGlobal(int kernelIndex, string name, string globalTextureName) { }
        public void SetBuffer(int kernelIndex, string name, ComputeBuffer buffer) => m_Params[kernelIndex + ":" + name] = buffer;
        public void SetBuffer(int kernelIndex, int nameID, ComputeBuffer buffer) => m_Params[kernelIndex + ":" + Shader.IdToName(nameID)] = buffer;
        public void SetBuffer(int kernelIndex, string name, GraphicsBuffer buffer) => m_Params[kernelIndex + ":" + name] = buffer;
        public void SetBuffer(int kernelIndex, int nameID, GraphicsBuffer buffer) => m_Params[kernelIndex + ":" + Shader.IdToName(nameID)] = buffer;
        public void SetConstantBuffer(string name, ComputeBuffer buffer, int offset, int size) => m_Params[name] = buffer;

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
        public string[] shaderKeywords { get => new List<string>(m_Keywords).ToArray(); set { m_Keywords.Clear(); if (value != null) m_Keywords.UnionWith(value); } }

        /// <summary>
        /// Dispatch and DispatchIndirect run nothing, so bound buffers keep their data; in Unity
        /// they run the kernel on the GPU.
        /// </summary>
        public void Dispatch(int kernelIndex, int threadGroupsX, int threadGroupsY, int threadGroupsZ) { }
        public void DispatchIndirect(int kernelIndex, ComputeBuffer argsBuffer, uint argsOffset = 0) { }
        public void DispatchIndirect(int kernelIndex, GraphicsBuffer argsBuffer, uint argsOffset = 0) { }
    }
}
