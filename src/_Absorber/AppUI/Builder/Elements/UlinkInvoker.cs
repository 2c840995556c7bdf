using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements
{
    [UlinkController]
    [UxmlElement]
    public partial class UlinkInvoker : VisualElement
    {
    }
}
