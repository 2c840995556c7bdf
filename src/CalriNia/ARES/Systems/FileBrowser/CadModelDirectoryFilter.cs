/*
 * Drops the documents known folder from a listing's subdirectories and returns the same content
 * object.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class CadModelDirectoryFilter : ICalriNiaDirectoryContentFilter
    {
        private List<string> _ignoredDirectories = new List<string>
        {
            @"root\knownfolders\documents\"
        };

        public ICalriNiaDirectoryContent FilterContent(ICalriNiaDirectoryContent content)
        {
            // The match is an exact, case-sensitive comparison with FullDisplayPath. At most one
            // entry is removed, and when nothing matches the list is left as it was.
            var documentsDirectory =
                content.Directories.FirstOrDefault(d => _ignoredDirectories.Contains(d.FullDisplayPath));
            if (documentsDirectory != null)
            {
                content.Directories.Remove(documentsDirectory);
            }

            return content;
        }
    }
}
