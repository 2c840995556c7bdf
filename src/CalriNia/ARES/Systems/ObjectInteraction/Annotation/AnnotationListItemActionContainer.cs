/*
 * Adds a callback through which an annotation row reports itself when deleted.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using System;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    public class AnnotationListItemActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<AnnotationListItem> DeletedListItem;
    }
}
