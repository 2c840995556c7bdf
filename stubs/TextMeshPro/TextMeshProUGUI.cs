// Stand-in for Unity's TMPro.TextMeshProUGUI (TextMeshPro): TextMeshPro text on a uGUI canvas.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
