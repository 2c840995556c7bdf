using UnityEngine;
using UnityEngine.Localization;

namespace _Absorber.Infrastructure.UI.ContextMenu
{
    /// <summary>
    /// One entry of a context menu: what the menu shows (icon, text or localized text), whether it
    /// can be picked, its current on/off state, and what picking it does.
    /// </summary>
    public interface IContextMenuOption
    {
        Sprite Icon { get; }
        string Text { get; }
        LocalizedString LocalizedText { get; }
        bool IsActive { get; }
        bool IsValid { get; }
        void ActivateOption(bool state);
        bool GetCurrentState();
    }
}
