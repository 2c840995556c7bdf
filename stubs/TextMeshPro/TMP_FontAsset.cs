// Stand-in for Unity's TMPro.TMP_FontAsset (TextMeshPro): a TextMeshPro font asset.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : TMP_Asset
    {
        public Font sourceFontFile { get; set; }
    }
}
