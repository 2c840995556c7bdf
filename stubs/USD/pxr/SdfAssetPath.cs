// Stand-in for USD's pxr.SdfAssetPath (Pixar USD bindings): an asset reference with its authored and resolved paths.
namespace pxr
{
    public class SdfAssetPath
    {
        private readonly string _path;
        private readonly string _resolvedPath;

        public SdfAssetPath(string path, string resolvedPath = null)
        {
            _path = path ?? string.Empty;
            _resolvedPath = resolvedPath ?? _path;
        }

        public string GetAssetPath() => _path;

        public string GetResolvedPath() => _resolvedPath;
    }
}
