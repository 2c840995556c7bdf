/*
 * A filtering strategy that maps one directory content to another.
 */
namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public interface ICalriNiaDirectoryContentFilter
    {
        ICalriNiaDirectoryContent FilterContent(ICalriNiaDirectoryContent content);
    }
}
