// Stand-in for Unity's UnityEngine.Rendering.BlendOp (engine rendering enum): the blend operation a material sets; no rendering.
namespace UnityEngine.Rendering
{
    public enum BlendOp
    {
        Add = 0
    }
}
