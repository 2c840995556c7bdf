namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Item ids of a saved model as the reader names them, with the ids the writer's ModelItemId gives them.
    /// </summary>
    public enum AresModelItemId
    {
        Name = (int)ModelItemId.Name,
        SerializationMode = (int)ModelItemId.SerializationType,
        Path = (int)ModelItemId.SourceDisplayPath,
        ModelImportSettings = (int)ModelItemId.ImportSettings,
        TransformInfo = (int)ModelItemId.TransformItemCollection,
        SelectionState = (int)ModelItemId.SelectedState,
        ModelActivationState = (int)ModelItemId.ActiveState
    }
}
