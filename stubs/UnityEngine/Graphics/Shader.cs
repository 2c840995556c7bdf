// Stand-in for Unity's UnityEngine.Shader (core module): shader names, property ids and global values; nothing is compiled or drawn.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly ConcurrentDictionary<string, int> s_Ids = new ConcurrentDictionary<string, int>();
        static readonly ConcurrentDictionary<int, string> s_Names = new ConcurrentDictionary<int, string>();
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();
        static readonly HashSet<string> s_GlobalKeywords = new HashSet<string>();
        static int s_NextId = 1;

        Shader() { }

        /// <summary>
        /// Any non-empty name makes and caches a new shader, so unknown names never give null,
        /// unlike Unity, which returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out var s) || s == null)
                {
                    s = new Shader { name = name };
                    s_Shaders[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            name ??= "";
            return s_Ids.GetOrAdd(name, n =>
            {
                int id = System.Threading.Interlocked.Increment(ref s_NextId);
                s_Names[id] = n;
                return id;
            });
        }

        internal static string IdToName(int id) => s_Names.TryGetValue(id, out var n) ? n : id.ToString();

        /// <summary>
        /// These values are fixed, as are the property count of 0 and the index of -1 below, while
        /// Unity reports them from the compiled shader.
        /// </summary>
        public bool isSupported => true;
        public int maximumLOD { get; set; } = -1;
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int renderQueue => 2000;
        public int passCount => 1;
        public static string globalRenderPipeline { get; set; } = "";

        public int GetPropertyCount() => 0;

        public int FindPropertyIndex(string propertyName) => -1;

        static void SetGlobal(int id, object v) { lock (s_Globals) s_Globals[id] = v; }
        /// <summary>
        /// The value is returned only when its stored type matches exactly, so a Color set and then
        /// read with GetGlobalVector gives zero here, while Unity shares one storage for colors and
        /// vectors.
        /// </summary>
        static T GetGlobal<T>(int id) { lock (s_Globals) return s_Globals.TryGetValue(id, out var v) && v is T t ? t : default; }

        public static void SetGlobalFloat(string name, float value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalFloat(int nameID, float value) => SetGlobal(nameID, value);
        public static void SetGlobalInt(string name, int value) => SetGlobal(PropertyToID(name), (float)value);
        public static void SetGlobalInt(int nameID, int value) => SetGlobal(nameID, (float)value);
        /// <summary>
        /// The integer is stored as a float, so values beyond 2^24 lose precision, while Unity's
        /// SetGlobalInteger keeps a true integer property.
        /// </summary>
        public static void SetGlobalInteger(string name, int value) => SetGlobal(PropertyToID(name), (float)value);
        public static void SetGlobalInteger(int nameID, int value) => SetGlobal(nameID, (float)value);
        public static void SetGlobalVector(string name, Vector4 value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalVector(int nameID, Vector4 value) => SetGlobal(nameID, value);
        public static void SetGlobalColor(string name, Color value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalColor(int nameID, Color value) => SetGlobal(nameID, value);
        public static void SetGlobalMatrix(string name, Matrix4x4 value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalMatrix(int nameID, Matrix4x4 value) => SetGlobal(nameID, value);
        public static void SetGlobalTexture(string name, Texture value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalTexture(int nameID, Texture value) => SetGlobal(nameID, value);
        public static void SetGlobalFloatArray(string name, float[] values) => SetGlobal(PropertyToID(name), values);
        public static void SetGlobalFloatArray(int nameID, float[] values) => SetGlobal(nameID, values);
        public static void SetGlobalVectorArray(string name, Vector4[] values) => SetGlobal(PropertyToID(name), values);
        public static void SetGlobalVectorArray(int nameID, Vector4[] values) => SetGlobal(nameID, values);
        public static void SetGlobalMatrixArray(string name, Matrix4x4[] values) => SetGlobal(PropertyToID(name), values);
        public static void SetGlobalMatrixArray(int nameID, Matrix4x4[] values) => SetGlobal(nameID, values);
        public static void SetGlobalMatrixArray(string name, System.Collections.Generic.List<Matrix4x4> values) => SetGlobal(PropertyToID(name), values?.ToArray());
        public static void SetGlobalMatrixArray(int nameID, System.Collections.Generic.List<Matrix4x4> values) => SetGlobal(nameID, values?.ToArray());
        public static Matrix4x4[] GetGlobalMatrixArray(string name) => GetGlobal<Matrix4x4[]>(PropertyToID(name));
        public static Matrix4x4[] GetGlobalMatrixArray(int nameID) => GetGlobal<Matrix4x4[]>(nameID);
        public static void SetGlobalBuffer(string name, ComputeBuffer value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalBuffer(int nameID, ComputeBuffer value) => SetGlobal(nameID, value);
        public static void SetGlobalBuffer(string name, GraphicsBuffer value) => SetGlobal(PropertyToID(name), value);
        public static void SetGlobalBuffer(int nameID, GraphicsBuffer value) => SetGlobal(nameID, value);
        public static float GetGlobalFloat(string name) => GetGlobal<float>(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => GetGlobal<float>(nameID);
        public static int GetGlobalInt(string name) => (int)GetGlobal<float>(PropertyToID(name));
        public static int GetGlobalInt(int nameID) => (int)GetGlobal<float>(nameID);
        public static Vector4 GetGlobalVector(string name) => GetGlobal<Vector4>(PropertyToID(name));
        public static Vector4 GetGlobalVector(int nameID) => GetGlobal<Vector4>(nameID);
        public static Color GetGlobalColor(string name) => GetGlobal<Color>(PropertyToID(name));
        public static Color GetGlobalColor(int nameID) => GetGlobal<Color>(nameID);
        public static Matrix4x4 GetGlobalMatrix(string name) => GetGlobal<Matrix4x4>(PropertyToID(name));
        public static Texture GetGlobalTexture(string name) => GetGlobal<Texture>(PropertyToID(name));
        public static Texture GetGlobalTexture(int nameID) => GetGlobal<Texture>(nameID);

        public static void EnableKeyword(string keyword) { lock (s_GlobalKeywords) s_GlobalKeywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { lock (s_GlobalKeywords) s_GlobalKeywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { lock (s_GlobalKeywords) return s_GlobalKeywords.Contains(keyword); }

        public static void WarmupAllShaders() { }
    }
}
