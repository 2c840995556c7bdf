// Stand-in for Unity's UnityEngine.Material (core module): shader, named properties and keywords kept as data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<int, object> m_Props = new Dictionary<int, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        int m_RenderQueue = -1;

        static readonly int s_Color = Shader.PropertyToID("_Color");
        static readonly int s_BaseColor = Shader.PropertyToID("_BaseColor");
        static readonly int s_MainTex = Shader.PropertyToID("_MainTex");
        static readonly int s_BaseMap = Shader.PropertyToID("_BaseMap");

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));
            source.CopyAssetStateTo(this);
            name = source.name;
        }

        /// <summary>
        /// contents is ignored and the shader comes from Shader.Find("Standard"), whereas Unity
        /// built a shader from this source text.
        /// </summary>
        [Obsolete] public Material(string contents) { m_Shader = Shader.Find("Standard"); }

        Material() { }

        internal override void CopyAssetStateTo(Object copy)
        {
            var m = (Material)copy;
            m.m_Shader = m_Shader;
            m.m_Props = new Dictionary<int, object>(m_Props);
            m.m_Keywords = new HashSet<string>(m_Keywords);
            m.m_RenderQueue = m_RenderQueue;
            m.enableInstancing = enableInstancing;
            m.globalIlluminationFlags = globalIlluminationFlags;
        }

        public Shader shader { get => m_Shader; set => m_Shader = value; }

        public int renderQueue { get => m_RenderQueue < 0 ? (m_Shader?.renderQueue ?? 2000) : m_RenderQueue; set => m_RenderQueue = value; }

        public int rawRenderQueue => m_RenderQueue;

        public bool enableInstancing { get; set; }

        public bool doubleSidedGI { get; set; }

        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        /// <summary>
        /// Fixed at 1 whatever the shader; no pass data exists, so FindPass always gives -1,
        /// GetPassName always "" and SetPass always true, whereas Unity reads the shader's passes.
        /// </summary>
        public int passCount => 1;

        public Color color
        {
            get => HasProperty(s_Color) || !HasProperty(s_BaseColor) ? GetColor(s_Color) : GetColor(s_BaseColor);
            set => SetColor(HasProperty(s_BaseColor) && !HasProperty(s_Color) ? s_BaseColor : s_Color, value);
        }

        public Texture mainTexture
        {
            get => GetTexture(HasProperty(s_BaseMap) && !HasProperty(s_MainTex) ? s_BaseMap : s_MainTex);
            set => SetTexture(HasProperty(s_BaseMap) && !HasProperty(s_MainTex) ? s_BaseMap : s_MainTex, value);
        }

        public Vector2 mainTextureOffset { get => GetTextureOffset(s_MainTex); set => SetTextureOffset(s_MainTex, value); }

        public Vector2 mainTextureScale { get => GetTextureScale(s_MainTex); set => SetTextureScale(s_MainTex, value); }

        public string[] shaderKeywords
        {
            get => m_Keywords.ToArray();
            set => m_Keywords = new HashSet<string>(value ?? Array.Empty<string>());
        }

        void Set(int id, object value) => m_Props[id] = value;

        T Get<T>(int id, T fallback = default) => m_Props.TryGetValue(id, out var v) && v is T t ? t : fallback;

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// True only for an id that has had a value set on this material; Unity also answers true
        /// for properties the shader declares, so color and mainTexture here choose _BaseColor or
        /// _BaseMap only once those have been set.
        /// </summary>
        public bool HasProperty(int nameID) => m_Props.ContainsKey(nameID);
        public bool HasFloat(string name) => Get<object>(Shader.PropertyToID(name)) is float;
        public bool HasFloat(int nameID) => Get<object>(nameID) is float;
        public bool HasInt(string name) => HasFloat(name);
        /// <summary>
        /// SetInteger stores a float like SetInt, so HasInteger is true for any float; Unity keeps
        /// integer properties apart from float ones.
        /// </summary>
        public bool HasInteger(string name) => HasFloat(name);
        public bool HasInteger(int nameID) => HasFloat(nameID);
        public bool HasColor(string name) => Get<object>(Shader.PropertyToID(name)) is Color;
        public bool HasColor(int nameID) => Get<object>(nameID) is Color;
        public bool HasVector(string name) => Get<object>(Shader.PropertyToID(name)) is Vector4;
        public bool HasVector(int nameID) => Get<object>(nameID) is Vector4;
        public bool HasTexture(string name) => Get<object>(Shader.PropertyToID(name)) is Texture;
        public bool HasTexture(int nameID) => Get<object>(nameID) is Texture;
        public bool HasMatrix(string name) => Get<object>(Shader.PropertyToID(name)) is Matrix4x4;

        public void SetFloat(string name, float value) => Set(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Set(nameID, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get<float>(nameID);
        public void SetInt(string name, int value) => Set(Shader.PropertyToID(name), (float)value);
        public void SetInt(int nameID, int value) => Set(nameID, (float)value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetInteger(string name, int value) => SetInt(name, value);
        public void SetInteger(int nameID, int value) => SetInt(nameID, value);
        public int GetInteger(string name) => GetInt(name);
        public int GetInteger(int nameID) => GetInt(nameID);
        public void SetColor(string name, Color value) => Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Set(nameID, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get(nameID, Get<object>(nameID) is Vector4 v ? (Color)v : new Color(0, 0, 0, 0));
        public void SetVector(string name, Vector4 value) => Set(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Set(nameID, value);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Get<object>(nameID) is Color c ? (Vector4)c : Get<Vector4>(nameID);
        public void SetMatrix(string name, Matrix4x4 value) => Set(Shader.PropertyToID(name), value);
        public void SetMatrix(int nameID, Matrix4x4 value) => Set(nameID, value);
        public Matrix4x4 GetMatrix(string name) => Get<Matrix4x4>(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => Get<Matrix4x4>(nameID);
        public void SetTexture(string name, Texture value) => Set(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Set(nameID, value);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public void SetFloatArray(string name, float[] values) => Set(Shader.PropertyToID(name), values);
        public void SetFloatArray(int nameID, float[] values) => Set(nameID, values);
        public void SetFloatArray(string name, List<float> values) => Set(Shader.PropertyToID(name), values?.ToArray());
        public float[] GetFloatArray(string name) => Get<float[]>(Shader.PropertyToID(name));
        public void SetVectorArray(string name, Vector4[] values) => Set(Shader.PropertyToID(name), values);
        public void SetVectorArray(int nameID, Vector4[] values) => Set(nameID, values);
        public void SetVectorArray(string name, List<Vector4> values) => Set(Shader.PropertyToID(name), values?.ToArray());
        public Vector4[] GetVectorArray(string name) => Get<Vector4[]>(Shader.PropertyToID(name));
        public void SetColorArray(string name, Color[] values) => Set(Shader.PropertyToID(name), values);
        public void SetMatrixArray(string name, Matrix4x4[] values) => Set(Shader.PropertyToID(name), values);
        public void SetMatrixArray(int nameID, Matrix4x4[] values) => Set(nameID, values);

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) => Set(Shader.PropertyToID(Shader.IdToName(nameID) + "_ST.offset"), value);
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => Get<Vector2>(Shader.PropertyToID(Shader.IdToName(nameID) + "_ST.offset"));
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value) => Set(Shader.PropertyToID(Shader.IdToName(nameID) + "_ST.scale"), value);
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID) => Get(Shader.PropertyToID(Shader.IdToName(nameID) + "_ST.scale"), Vector2.one);

        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public void SetOverrideTag(string tag, string val) => m_Props[Shader.PropertyToID("tag:" + tag)] = val;
        public string GetTag(string tag, bool searchFallbacks) => GetTag(tag, searchFallbacks, "");
        /// <summary>
        /// searchFallbacks is ignored and only tags set by SetOverrideTag are found, whereas Unity
        /// also reads the shader's own tags.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) => Get(Shader.PropertyToID("tag:" + tag), defaultValue);

        public void SetShaderPassEnabled(string passName, bool enabled) => m_Props[Shader.PropertyToID("pass:" + passName)] = enabled;
        public bool GetShaderPassEnabled(string passName) => Get(Shader.PropertyToID("pass:" + passName), true);
        public string GetPassName(int pass) => "";
        public int FindPass(string passName) => -1;
        public bool SetPass(int pass) => true;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException(nameof(mat));
            m_Props = new Dictionary<int, object>(mat.m_Props);
            m_Keywords = new HashSet<string>(mat.m_Keywords);
        }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var id in start.m_Props.Keys.Intersect(end.m_Props.Keys).ToArray())
            {
                var a = start.m_Props[id];
                var b = end.m_Props[id];
                if (a is float fa && b is float fb) m_Props[id] = Mathf.Lerp(fa, fb, t);
                else if (a is Color ca && b is Color cb) m_Props[id] = Color.Lerp(ca, cb, t);
                else if (a is Vector4 va && b is Vector4 vb) m_Props[id] = Vector4.Lerp(va, vb, t);
            }
        }

        /// <summary>
        /// Lists only textures currently assigned, since a stored null is not a Texture; Unity
        /// lists every texture property the shader declares.
        /// </summary>
        public string[] GetTexturePropertyNames() => m_Props.Where(p => p.Value is Texture).Select(p => Shader.IdToName(p.Key)).ToArray();

        public int[] GetTexturePropertyNameIDs() => m_Props.Where(p => p.Value is Texture).Select(p => p.Key).ToArray();
    }
}
