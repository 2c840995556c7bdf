/*
 * Holds the callback that a drop-down row invokes with its item when picked.
 */
using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class DropDownActions : CalriNiaScrollableListActionsContainer
    {
        public Action<DropDownItemContainer> DropDownElementSelected;

    }
}
