// Stand-in for Unity's UnityEngine.MaterialPropertyBlock (core module): per-renderer property overrides kept as data.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public bool isEmpty => m_Values.Count == 0;

        internal MaterialPropertyBlock Copy() => new MaterialPropertyBlock { m_Values = new Dictionary<int, object>(m_Values) };

        internal void CopyTo(MaterialPropertyBlock dest)
        {
            foreach (var kv in m_Values) dest.m_Values[kv.Key] = kv.Value;
        }

        public void Clear() => m_Values.Clear();

        T Get<T>(int id) => m_Values.TryGetValue(id, out var v) && v is T t ? t : default;

        public void SetFloat(string name, float value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void SetInt(string name, int value) => m_Values[Shader.PropertyToID(name)] = (float)value;
        public void SetInt(int nameID, int value) => m_Values[nameID] = (float)value;
        public void SetInteger(string name, int value) => SetInt(name, value);
        public void SetInteger(int nameID, int value) => SetInt(nameID, value);
        public void SetColor(string name, Color value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetVector(string name, Vector4 value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public void SetMatrix(string name, Matrix4x4 value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => m_Values[nameID] = value;
        public void SetTexture(string name, Texture value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => m_Values[nameID] = value;
        /// <summary>
        /// Each array call replaces the stored array whole, so its length can change; in Unity the
        /// first length set for a name stays fixed, and a longer array is truncated to it.
        /// </summary>
        public void SetFloatArray(string name, float[] values) => m_Values[Shader.PropertyToID(name)] = values;
        public void SetFloatArray(int nameID, float[] values) => m_Values[nameID] = values;
        public void SetVectorArray(string name, Vector4[] values) => m_Values[Shader.PropertyToID(name)] = values;
        public void SetVectorArray(int nameID, Vector4[] values) => m_Values[nameID] = values;
        public void SetMatrixArray(string name, Matrix4x4[] values) => m_Values[Shader.PropertyToID(name)] = values;
        public void SetMatrixArray(int nameID, Matrix4x4[] values) => m_Values[nameID] = values;
        public void SetBuffer(string name, ComputeBuffer value) => m_Values[Shader.PropertyToID(name)] = value;
        public void SetBuffer(int nameID, ComputeBuffer value) => m_Values[nameID] = value;

        public float GetFloat(string name) => Get<float>(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public Color GetColor(string name) => Get<Color>(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get<Color>(nameID);
        public Vector4 GetVector(string name) => Get<Vector4>(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => Get<Matrix4x4>(nameID);
        public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public bool HasProperty(string name) => m_Values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => m_Values.ContainsKey(nameID);
        public bool HasFloat(string name) => Get<object>(Shader.PropertyToID(name)) is float;
        public bool HasColor(string name) => Get<object>(Shader.PropertyToID(name)) is Color;
        public bool HasVector(string name) => Get<object>(Shader.PropertyToID(name)) is Vector4;
        public bool HasTexture(string name) => Get<object>(Shader.PropertyToID(name)) is Texture;
    }
}
