namespace CalriNia.ARES.Systems.SceneManagement
{
    //Definitions: ---------------------------------

    public enum ModelItemId
    {
        Name, //string
        SerializationType, //ModelSerializationType
        SourceDisplayPath, //string
        ImportSettings, //ScriptableObject
        TransformItemCollection, //ScriptableObjectCollection<TreeElementHandle>
        /// <summary>
        /// SelectedState and ActiveState both store bools. SelectedState has value 5 here.
        /// </summary>
        SelectedState, //bool
        ActiveState //bool
    }
}
