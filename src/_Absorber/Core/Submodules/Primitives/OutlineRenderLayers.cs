namespace _Absorber.Core.Submodules.Primitives
{
    /// <summary>
    /// Outline layers a model can be drawn in: Client for selection and hover, Build for
    /// construction tools such as the field-of-view editor.
    /// </summary>
    public enum OutlineRenderLayers
    {
        Client,
        Build
    }
}
