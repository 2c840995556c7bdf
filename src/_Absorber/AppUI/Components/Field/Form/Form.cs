/*
 * An empty VisualElement subclass that adds nothing to its base.
 */
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Field.Form
{
    public class Form : VisualElement
    {
        public Form()
        {
        
        }
    }
}
