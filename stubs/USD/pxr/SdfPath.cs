// Stand-in for USD's pxr.SdfPath (Pixar USD bindings): a prim path such as "/World/Chair".
using System;

namespace pxr
{
    public class SdfPath : IEquatable<SdfPath>
    {
        private readonly string _path;

        public SdfPath(string path)
        {
            _path = string.IsNullOrEmpty(path) ? "/" : path;
        }

        public static SdfPath AbsoluteRootPath() => new SdfPath("/");

        public bool IsAbsoluteRootPath() => _path == "/";

        /// <summary>The last element of the path; empty for the root.</summary>
        public string GetName()
        {
            if (_path == "/") return string.Empty;
            var trimmed = _path.TrimEnd('/');
            return trimmed.Substring(trimmed.LastIndexOf('/') + 1);
        }

        public string GetString() => _path;

        public bool Equals(SdfPath other) => other != null && other._path == _path;
        public override bool Equals(object obj) => obj is SdfPath other && Equals(other);
        public override int GetHashCode() => _path.GetHashCode();
        public override string ToString() => _path;
    }
}
