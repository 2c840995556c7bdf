/*
 * Gives BaseExtensionFilter the video, image and PDF extensions that a multimedia listing keeps.
 */
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class MultimediaFileExtensionFilter : BaseExtensionFilter
    {
        /// <summary>
        /// Entries are lowercase with a leading dot, matching the lowercased file extensions.
        /// </summary>
        readonly List<string> _fileExtensions = new()
            { ".mp4", ".asf", ".avi", ".dv", ".m4v", ".mov", ".mpg", ".mpeg", ".ogv", ".vp8", ".webm", ".wmv", ".pdf", ".bmp", ".jpg", ".jpeg", ".png" };

        public override IReadOnlyList<string> FileExtensions => _fileExtensions.AsReadOnly();
    }
}
