namespace CalriNia.VeldeLin.Utilities.FileUtils
{
    /// <summary>
    /// Kind of file a browser lists; the browser keeps one icon per category.
    /// </summary>
    public enum FileCategory
    {
        Folder,
        cad,
        Space,
        Model,
        Multimedia,
        Media
    }
}
