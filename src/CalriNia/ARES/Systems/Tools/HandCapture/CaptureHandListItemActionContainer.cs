/*
 * Carries the list callback invoked when a hand-capture list item asks to be deleted.
 */
using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class CaptureHandListItemActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<HandCaptureListItem> OnDeleteListItem;
    }
}
