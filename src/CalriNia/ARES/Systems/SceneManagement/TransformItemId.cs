namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------
    public enum TransformItemId
    {
        Name, //string
        Index, //int
        TransformInfo, //TransformInfo
        /// <summary>
        /// SelectedState is 3 here but 5 in ModelItemId, so do not cast between the two.
        /// </summary>
        SelectedState //bool
    }
}
