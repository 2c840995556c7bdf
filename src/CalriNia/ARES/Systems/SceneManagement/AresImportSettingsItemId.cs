namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Item ids of saved model import settings as the reader names them, with the ids the writer's ModelSettingsItemId gives them.
    /// </summary>
    public enum AresImportSettingsItemId
    {
        Orientation = (int)ModelSettingsItemId.Orientation,
        Scale = (int)ModelSettingsItemId.Scale,
        Handedness = (int)ModelSettingsItemId.LeftHanded,
        MirrorAxis = (int)ModelSettingsItemId.MirrorAxis
    }
}
