/*
 * Base for draggable popups. It extends VisualPanel with header, body and footer, tags each part
 * with a popup style class, and reports the header as its drag hitbox.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Panel;
using _Absorber.AppUI.Builder.Manipulators;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents
{
    public abstract class GenericPopupMenu<THeader, TFooter> : VisualPanel<THeader, TFooter>, IDraggableElement
        where THeader : GenericHeader, new()
        where TFooter : VisualElement, new()
    {
        protected GenericPopupMenu()
        {
            // Only the header is exposed as the drag hitbox, not the body or footer.
            DragHitbox = Header;
            this.AddClass(Style_Popup.PopupRoot);
            Header.AddClass(Style_Popup.PopupHeader);
            Body.AddClass(Style_Popup.PopupBody);
            Footer.AddClass(Style_Popup.PopupFooter);
        }

        protected GenericPopupMenu(LocalizedString headerName) : this()
        {
            // A null name keeps the header's existing text. The parameterless constructor has
            // already run, so the style classes are in place either way.
            if (headerName != null)
            {
                Header.LocalizedText = headerName;
            }
        }

        public VisualElement DragHitbox { get; }
    }
}
