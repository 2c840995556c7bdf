/*
 * Narrows a directory listing to the files whose extension matches one of the subclass's
 * extensions, ignoring case. It rebuilds the content's file list in place and returns the same
 * object. Any exception is logged, and the content is returned in whatever state it reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Definitions.FileIOService;
using UnityEngine;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public abstract class BaseExtensionFilter : ICalriNiaDirectoryContentFilter
    {
        public abstract IReadOnlyList<string> FileExtensions { get; }

        public ICalriNiaDirectoryContent FilterContent(ICalriNiaDirectoryContent content)
        {
            try
            {
                var filterExtension = FileExtensions.Distinct();
                var filesToAdd = new List<ICalriNiaFile>();
                foreach (var extensionItem in filterExtension)
                {
                    var extension = extensionItem.ToLowerInvariant();
                    var files = content.Files.Where(file => file.Extension.ToLowerInvariant().Equals(extension));
                    // AddRange enumerates the lazy Where query here, before the Clear below
                    // empties the source. The result is grouped by list order: with ".obj" listed
                    // before ".fbx", all obj files come first.
                    filesToAdd.AddRange(files);
                }

                content.Files.Clear();
                foreach (var file in filesToAdd)
                {
                    content.AddFile(file);
                }

                return content;
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return content;
            }
        }
    }
}
