namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// What a hierarchy tree element stands for.
    /// </summary>
    public enum HierarchyTreeElementType
    {
        None,
        Root,
        SpaceRoot,
        SpaceObjectsRoot,
        SpaceObjects,
        SpaceTools,
        ToolsRoot,
        SpaceFile,
        SpaceMergeSubRoot,
        Model,
        ModelObject,
        Fragment,
        CadObject,
        Armature,
        PrimitiveObject,
        ImportedObject,
        Transformed,
        Partial,
        Merged,
        AnnotationRoot,
        Annotation,
        PolylineAnnotation,
        SphereRegionAnnotation,
        StickyNote,
        Marker,
        Anchor,
        MeasurementRoot,
        Measurement,
        MeasurementLine,
        CuttingSurface,
        HandCaptureRoot,
        HandProfileCapturesRoot,
        HandSnapshot,
        AnatomicalRoot,
        Other
    }
}
