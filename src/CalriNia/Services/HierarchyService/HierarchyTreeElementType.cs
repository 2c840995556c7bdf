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
        // The hierarchy window's rows offer a model's root its delete, realign and share buttons under this name (imported models'
        // elements are Model).
        Fragment = Model,
        CadObject,
        Armature,
        PrimitiveObject,
        ImportedObject,
        Transformed,
        Partial,
        Merged,
        AnnotationRoot,
        Annotation,
        // The annotation manager re-fits the manipulated annotations it finds under this name (they enter the tree as Annotation).
        ModelObject = Annotation,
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
