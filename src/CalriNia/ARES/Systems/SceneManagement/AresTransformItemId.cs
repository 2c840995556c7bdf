namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Item ids of a saved transform as the reader names them, with the ids the writer's TransformItemId gives them.
    /// </summary>
    public enum AresTransformItemId
    {
        TransformName = (int)TransformItemId.Name,
        TransformIndex = (int)TransformItemId.Index,
        ElementTransform = (int)TransformItemId.TransformInfo,
        TransformSelectionState = (int)TransformItemId.SelectedState
    }
}
