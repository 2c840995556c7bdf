// Stand-in for Unity's UnityEngine.Rendering.RenderPipelineAsset (core module): base of render pipeline assets, data only.
namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject
    {
        public virtual Material defaultMaterial => null;
        public virtual Shader defaultShader => null;
        public virtual string renderPipelineShaderTag => "";
    }
}
