using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;

using System.Collections.Generic;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.GeneralCloudService
{
    /// <summary>
    /// CalriNia implementation of a Cloud Directory Content. This class implements the <see cref="ICalriNiaDirectoryContent"/> interface. 
    /// </summary>
    public class CalriNiaCloudDirectoryContent : ICalriNiaDirectoryContent
    {
        /// <inheritdoc/>
        public List<ICalriNiaFile> Files { get; }

        /// <inheritdoc/>
        public List<ICalriNiaDirectory> Directories { get; }

        /// <summary>
        /// Constructor of <see cref="CalriNiaCloudDirectoryContent"/>
        /// </summary>
        public CalriNiaCloudDirectoryContent()
        {
            // Both lists are created once and exposed by reference; callers can add to them
            // directly as well as through the Add methods.
            Files        = new List<ICalriNiaFile>();
            Directories  = new List<ICalriNiaDirectory>();
        }

        /// <summary>
        /// Adds a directory to <see cref="Directories"/>
        /// </summary>
        /// <param name="directory">Directory to add</param>
        public void AddDirectory(ICalriNiaDirectory directory)
        {
            // No check for null or duplicates; entries are kept in insertion order.
            Directories.Add(directory);
        }

        /// <summary>
        /// Adds a file to <see cref="Files"/>
        /// </summary>
        /// <param name="file">File to add</param>
        public void AddFile(ICalriNiaFile file)
        {
            Files.Add(file);
        }

        /// <inheritdoc/>
        public ICalriNiaDirectoryContent GetFilteredContent(ICalriNiaDirectoryContentFilter filter)
        {
            // The filter must not be null; the returned content is whatever the filter builds.
            return filter.FilterContent(this);
        }
    }
}
