/*
 * Holds one listing of a directory as two lists, files and subdirectories, which start empty and
 * only grow through AddFile and AddDirectory; duplicates and nulls are stored as given.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using System.Collections.Generic;

namespace CalriNia.Services.FileIOService
{
    internal class CalriNiaDirectoryContent : ICalriNiaDirectoryContent
    {
        public List<ICalriNiaFile> Files { get; }

        public List<ICalriNiaDirectory> Directories { get; }

        #region Constructor

        public CalriNiaDirectoryContent()
        {
            Files = new List<ICalriNiaFile>();
            Directories = new List<ICalriNiaDirectory>();
        }

        #endregion Constructor

        public void AddDirectory(ICalriNiaDirectory directory)
        {
            Directories.Add(directory);
        }

        public void AddFile(ICalriNiaFile file)
        {
            Files.Add(file);
        }

        /// <summary>
        /// The filter gets this object and decides what to return, so the result may be this same
        /// instance; a null filter throws NullReferenceException.
        /// </summary>
        public ICalriNiaDirectoryContent GetFilteredContent(ICalriNiaDirectoryContentFilter filter)
        {
            return filter.FilterContent(this);
        }
    }
}
