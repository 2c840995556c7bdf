/*
 * A Unity toggle with an empty label whose built-in toggle class is swapped for the project's
 * checkbox root style.
 */
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Toggle
{
    [UxmlElement]
    public partial class CheckboxElement : UnityEngine.UIElements.Toggle
    {
        public CheckboxElement() : base(string.Empty) {
            this.RemoveClass(ussClassName).AddClass(Style_Checkbox.CheckboxRoot);
        }
    }
}
