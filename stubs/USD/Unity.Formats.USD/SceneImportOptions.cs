// Stand-in for Unity USD's Unity.Formats.USD.SceneImportOptions (USD importer package): what an import reads and how.
using pxr;

namespace Unity.Formats.USD
{
    public class SceneImportOptions
    {
        public BasisTransformation changeHandedness = BasisTransformation.FastWithNegativeScale;
        public MaterialImportMode materialImportMode = MaterialImportMode.ImportDisplayColor;
        public SdfPath usdRootPath = SdfPath.AbsoluteRootPath();
        public bool importCameras = true;
        public bool interpolate = true;
    }
}
