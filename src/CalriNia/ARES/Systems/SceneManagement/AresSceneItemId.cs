namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Frame type ids of a saved space file as the reader names them; each value is the id the writer gives that frame.
    /// </summary>
    public enum AresSceneItemId
    {
        Name = (int)SceneItemId.Name,
        VersionNumber = (int)SceneItemId.VersionNumber,
        SavedTime = (int)SceneItemId.SavedTime,
        CrossSectionData = (int)AresSpaceItemId.CrossSectionCollection,
        SpaceContainer = (int)AresSpaceItemId.AresSpaceContainer,
        AnnotationData = (int)AresSpaceItemId.Annotations,
        HandCaptureData = (int)AresSpaceItemId.HandCaptureCollection,
        AudioData = (int)AresSpaceItemId.MultimediaCollection,
        SpaceTransformInfo = (int)AresSpaceItemId.SpaceRootsCollection,
        MetadataData = (int)AresSpaceItemId.MetadataCollection
    }
}
