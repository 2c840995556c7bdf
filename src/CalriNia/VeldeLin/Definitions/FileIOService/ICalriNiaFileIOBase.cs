/*
 * Members shared by files and directories: display and system forms of the name and full path,
 * plus a synchronous existence check.
 */
namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public interface ICalriNiaFileIOBase
    {
        string DisplayName { get; }
        string FileName { get; }
        string FullDisplayPath { get; }
        string FullSystemPath { get; }
        bool Exists();
    }
}
