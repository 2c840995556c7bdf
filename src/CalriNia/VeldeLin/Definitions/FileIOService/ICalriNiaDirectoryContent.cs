/*
 * Holds the files and subdirectories of a directory as mutable lists, with add methods and
 * filtering through an ICalriNiaDirectoryContentFilter.
 */
using System.Collections.Generic;


namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public interface ICalriNiaDirectoryContent
    {
        List<ICalriNiaFile> Files { get; }
        List<ICalriNiaDirectory> Directories { get; }

        void AddDirectory(ICalriNiaDirectory directory);

        void AddFile(ICalriNiaFile file);

        ICalriNiaDirectoryContent GetFilteredContent(ICalriNiaDirectoryContentFilter filter);
    }
}
