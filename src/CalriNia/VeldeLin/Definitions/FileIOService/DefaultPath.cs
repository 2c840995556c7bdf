/*
 * Well-known locations a path can start from, numbered 0 (PersistentData) to 8 (CalriniaSpace).
 */
namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public enum DefaultPath
    {
        PersistentData,
        StreamingAssets,
        ApplicationData,
        Documents,
        Objects3D,
        Pictures,
        Music,
        Videos,
        CalriniaSpace
    }
}
