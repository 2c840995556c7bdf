// Stand-in for USD's pxr.UsdCs (Pixar USD bindings): the free functions of the bindings, here the identifier check done in managed code.
namespace pxr
{
    public static class UsdCs
    {
        /// <summary>True for a name usable as a prim name: a letter or underscore, then letters, digits or underscores.</summary>
        public static bool TfIsValidIdentifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier)) return false;
            if (!(char.IsLetter(identifier[0]) && identifier[0] < 128) && identifier[0] != '_') return false;
            foreach (var c in identifier)
                if (!((c < 128 && char.IsLetterOrDigit(c)) || c == '_')) return false;
            return true;
        }
    }
}
