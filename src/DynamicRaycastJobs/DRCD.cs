/*
 * Creates debug geometry in the open scene: a sphere marker at a point, or a half-transparent
 * GameObject that renders a given triangle list with a new Standard material.
 */
using UnityEngine;

namespace DynamicRaycastJobs
{
    public  class DRCD
    {
        public static void CreateSphere(Vector3 pos, float scale, string Name)
        {
            GameObject newGo = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            Collider cl = newGo.GetComponent<Collider>();
            // The marker's collider is turned off so physics raycasts pass through it.
            cl.enabled = false;
            // The primitive starts at unit scale, so this yields a uniform scale equal to the
            // argument.
            newGo.transform.localScale = newGo.transform.localScale * scale;
            newGo.transform.position = pos;
            newGo.name = Name;
        }
        public static void CreateMeshSnapshot(Vector3[] _vertices, int[] _triangles)
        {
            Mesh m = new Mesh();
            // HideAndDontSave keeps the mesh out of the hierarchy and saved scenes and stops
            // automatic unloading, so it lives until destroyed.
            m.hideFlags = HideFlags.HideAndDontSave ;
            m.Clear();
            // Vertices are assigned before triangles because Unity checks triangle indices against
            // the current vertex count.
            m.vertices = _vertices;
            m.triangles = _triangles;
            Vector2[] uvs = new Vector2[m.vertices.Length];
            for (int i = 0; i < uvs.Length; i++)
            {
                uvs[i] = new Vector2(Random.value, Random.value);
            }
            m.uv = uvs;
            m.RecalculateNormals();


            GameObject newGo = new GameObject();
            newGo.AddComponent<MeshFilter>().mesh = m;
            newGo.AddComponent<MeshRenderer>();
            Material mat = new Material(Shader.Find("Standard"));
            // Setting _Mode alone does not change how the shader renders, so the blend factors,
            // depth writes, keywords and queue below apply the transparent setup by hand; queue
            // 3000 is Unity's Transparent queue.
            mat.SetFloat("_Mode", 3); // recommened for trasnparency   
            mat.color = new Color(Random.value, Random.value, Random.value, 0.5f);
            mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            mat.SetInt("_ZWrite", 0);
            mat.DisableKeyword("_ALPHATEST_ON");
            mat.EnableKeyword("_ALPHABLEND_ON");
            mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            mat.renderQueue = 3000;
            newGo.GetComponent<Renderer>().sharedMaterial = mat;
            newGo.name = "Snapshot";
        }
        /// <summary>
        /// Same snapshot, but with caller-supplied normals and UVs instead of computed ones, and it
        /// returns the object so the caller can keep or destroy it.
        /// </summary>
        public static GameObject CreateMeshSnapshot(Vector3[] _vertices, int[] _triangles, Vector2[] _uvs, Vector3[] _normals)
        {
            Mesh m = new Mesh();
            m.hideFlags = HideFlags.HideAndDontSave;
            m.Clear();
            m.vertices = _vertices;
            m.normals = _normals;
            m.triangles = _triangles;
            m.uv = _uvs;

            GameObject newGo = new GameObject();
            newGo.AddComponent<MeshFilter>().mesh = m;
            newGo.AddComponent<MeshRenderer>();
            Material mat = new Material(Shader.Find("Standard"));
            mat.SetFloat("_Mode", 3); // recommened for trasnparency   
            mat.color = new Color(Random.value, Random.value, Random.value, 0.5f);
            mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            mat.SetInt("_ZWrite", 0);
            mat.DisableKeyword("_ALPHATEST_ON");
            mat.EnableKeyword("_ALPHABLEND_ON");
            mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
            mat.renderQueue = 3000;
            newGo.GetComponent<Renderer>().sharedMaterial = mat;
            newGo.name = "_Obj";

            return newGo;
        }
    }
}
