/*
 * Ids for the items of a space; each trailing comment gives the type stored for that item.
 */
namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------

    public enum AresSpaceItemId
    {
        /// <summary>
        /// Values follow declaration order from Name at 0, so inserting a member renumbers every
        /// member after it.
        /// </summary>
        Name, //string
        TransformInfo, //TransformInfo
        ModelCollection, //ScriptableObjectCollection<TreeElementHandle>
        MeasurementCollection, //ScriptableObjectCollection<TreeElementHandle>
        MenuCollection, //ScriptableObjectCollection<TreeElementHandle>
        CrossSectionCollection, //ScriptableObjectCollection<TreeElementHandle>
        /// <summary>
        /// The one entry that holds a single TreeElementHandle instead of a collection.
        /// </summary>
        AresSpaceContainer, //TreeElementHandle
        Annotations,//ScriptableObjectCollection<TreeElementHandle>
        HandCaptureCollection,//ScriptableObjectCollection<TreeElementHandle>
        MultimediaCollection,//ScriptableObjectCollection<TreeElementHandle>
        SpaceRootsCollection,//ScriptableObjectCollection<TreeElementHandle>
        MetadataCollection //ScriptableObjectCollection<TreeElementHandle>
    }
}
