namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Item ids of a saved menu as the reader names them, with the ids the writer's MenuItemIds gives them.
    /// </summary>
    public enum AresSaveMenuItemId
    {
        MenuID = (int)MenuItemIds.MainMenuName,
        TransformInfo = (int)MenuItemIds.TransformInfo
    }
}
