// Stand-in for USD's pxr.UsdStage (Pixar USD bindings): opening a stage needs the native USD library, which is not present, so Open throws.
using System;

namespace pxr
{
    public class UsdStage : IDisposable
    {
        public enum InitialLoadSet
        {
            LoadAll,
            LoadNone
        }

        private UsdStage()
        {
        }

        public static bool IsSupportedFile(string filePath) => false;

        public static UsdStage Open(string filePath, InitialLoadSet load = InitialLoadSet.LoadAll) =>
            throw new DllNotFoundException(UsdRuntime.Missing + " Cannot open '" + filePath + "'.");

        public UsdPrim GetPseudoRoot() => new UsdPrim(SdfPath.AbsoluteRootPath());

        public void Dispose()
        {
        }
    }
}
