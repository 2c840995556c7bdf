// Stand-in for Unity's UnityEngine.CanvasRenderer (UI module): colour, alpha and materials of a UI element as data; draws nothing.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        float m_Alpha = 1f;
        Material m_Material;
        Texture m_Texture;
        Mesh m_Mesh;

        public bool cull { get; set; }
        public bool hasMoved => false;
        public bool cullTransparentMesh { get; set; }
        public bool hasPopInstruction { get; set; }
        public int materialCount { get; set; } = 1;
        public int popMaterialCount { get; set; }
        public int absoluteDepth => 0;
        public bool hasRectClipping => false;
        public int relativeDepth => 0;

        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) => m_Alpha = alpha;
        public float GetAlpha() => m_Alpha;
        /// <summary>
        /// Returns only this renderer's alpha; Unity folds in the alpha of parent CanvasGroups.
        /// </summary>
        public float GetInheritedAlpha() => m_Alpha;
        /// <summary>
        /// The index is ignored, so all indexes share one material slot, unlike Unity's per-index
        /// materials.
        /// </summary>
        public void SetMaterial(Material material, int index) => m_Material = material;
        public void SetMaterial(Material material, Texture texture) { m_Material = material; m_Texture = texture; }
        public Material GetMaterial() => m_Material;
        public Material GetMaterial(int index) => m_Material;
        public void SetTexture(Texture texture) => m_Texture = texture;
        public void SetMesh(Mesh mesh) => m_Mesh = mesh;
        public Mesh GetMesh() => m_Mesh;
        public void Clear() { m_Mesh = null; }
        public void EnableRectClipping(Rect rect) { }
        public void DisableRectClipping() { }
        public void SetPopMaterial(Material material, int index) { }
    }
}
