// Stand-in for Unity's TMPro.TextOverflowModes (TextMeshPro): what TextMeshPro does with text that does not fit.
using UnityEngine;

namespace TMPro
{
    public enum TextOverflowModes
    {
        Overflow = 0,
        Ellipsis = 1,
        Masking = 2,
        Truncate = 3,
        ScrollRect = 4,
        Page = 5,
        Linked = 6
    }
}
