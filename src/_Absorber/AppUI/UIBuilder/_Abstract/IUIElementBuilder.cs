using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Abstract
{
    /// <summary>
    /// Builds one piece of the UI Toolkit tree and returns its root element.
    /// </summary>
    public interface IUIElementBuilder
    {
        VisualElement Build();
    }
}
