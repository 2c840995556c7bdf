using System.Threading.Tasks;

namespace CalriNia.VeldeLin.Definitions.FileIOService
{
    public static class CalriNiaDirectoryExtensions
    {
        /// <summary>
        /// Like ExistsAsync, but with createIfNotExists a missing directory is created in its
        /// parent (missing parents first). True when the directory exists afterwards.
        /// </summary>
        public static async Task<bool> ExistsAsync(this ICalriNiaDirectory directory, bool createIfNotExists)
        {
            if (await directory.ExistsAsync())
            {
                return true;
            }

            if (!createIfNotExists)
            {
                return false;
            }

            // A parent that names the directory itself (a path the display mapping cannot shorten) ends the climb.
            var parent = directory.GetParentDirectory();
            if (parent == null || parent.FullDisplayPath == directory.FullDisplayPath || !await parent.ExistsAsync(createIfNotExists: true))
            {
                return false;
            }

            var result = await parent.CreateDirectoryWithResultAsync(directory.FileName);
            return result.Success;
        }
    }
}
