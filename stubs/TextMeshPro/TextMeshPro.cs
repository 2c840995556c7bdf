// Stand-in for Unity's TMPro.TextMeshPro (TextMeshPro): TextMeshPro text in the 3D world.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : TMP_Text
    {
        public new Renderer renderer => GetComponent<Renderer>();

        public int sortingOrder { get; set; }
    }
}
