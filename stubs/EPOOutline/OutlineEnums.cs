// Stand-in for EPOOutline's enums (Easy Performant Outline, outline rendering plug-in): masking, drawing, style and renderer-adding modes.
namespace EPOOutline
{
    public enum ComplexMaskingMode
    {
        None,
        ObstaclesMode,
        MaskingMode
    }

    public enum OutlinableDrawingMode
    {
        Normal = 1,
        ZOnly = 2,
        GenericMask = 4,
        Obstacle = 8,
        Mask = 16
    }

    public enum RenderStyle
    {
        Single = 1,
        FrontBack = 2
    }

    [System.Flags]
    public enum RenderersAddingMode
    {
        All = -1,
        None = 0,
        MeshRenderer = 1,
        SkinnedMeshRenderer = 2,
        SpriteRenderer = 4,
        Others = 4096
    }
}
