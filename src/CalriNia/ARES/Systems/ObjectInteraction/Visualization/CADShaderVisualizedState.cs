/*
 * Shading states, from Shaded (the default) through the wireframe and occluded variants.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public enum CADShaderVisualizedState
    {
        Shaded,
        ShadedWireframe,
        Wireframe,
        Occluded,
        OccludedWireFrame
    }
}
