/*
 * A bare element whose look comes entirely from the divider root style class.
 */
#region

using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine.UIElements;

#endregion

namespace _Absorber.AppUI.Builder.Elements.Visual
{
    [UxmlElement]
    public partial class DividerElement : VisualElement
    {
        public DividerElement()
            => this.AddClass(Style_Divider.DividerRoot);
    }
}
