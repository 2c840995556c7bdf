/*
 * A canvas dropdown list item subtype that adds a private icon scale limit constant of 50.
 */
using CalriNia.ARES.GlobalGUI.DropDowns;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationDropdownListItem : CanvasDropdownListItem
    {
        private const float _maxIconScale = 50;
    }
}
