/*
 * Carries a collection of context-menu options for a popup to show, plus where on screen it
 * appears, defaulting to centre.
 */
using System.Collections.Generic;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.UI.ContextMenu;

namespace _Absorber.Infrastructure.Popup
{
    public class ContextOptionPopup : PopupData
    {
        public readonly IEnumerable<IContextMenuOption> Options;
        public PopupPosition Position { get; set; } = PopupPosition.Center;
        public ContextOptionPopup(IEnumerable<IContextMenuOption> options)
        {
            this.Options = options;
        }
    }
}
