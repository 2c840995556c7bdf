// Stand-in for USD's pxr.UsdPrim (Pixar USD bindings): a prim of a stage with its path and children.
using System.Collections.Generic;

namespace pxr
{
    public class UsdPrim
    {
        private readonly SdfPath _path;
        private readonly List<UsdPrim> _children = new List<UsdPrim>();

        internal UsdPrim(SdfPath path)
        {
            _path = path;
        }

        public SdfPath GetPath() => _path;

        public IEnumerable<UsdPrim> GetChildren() => _children;
    }
}
