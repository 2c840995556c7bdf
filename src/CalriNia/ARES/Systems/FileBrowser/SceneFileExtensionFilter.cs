/*
 * Supplies BaseExtensionFilter with a single extension, ".hls", through a read-only view, so
 * callers cannot change the list.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class SceneFileExtensionFilter : BaseExtensionFilter
    {
        private readonly List<string> _fileExtensions = new()
        {
            ".hls"
        };

        public override IReadOnlyList<string> FileExtensions
        {
            get => _fileExtensions.AsReadOnly();
        }
    }
}
