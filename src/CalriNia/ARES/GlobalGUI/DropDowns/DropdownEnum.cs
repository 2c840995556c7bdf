using System;
using System.Collections.Generic;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{

    /// <summary>
    /// Struct to allow the assignement of new values to dropdownitems
    /// </summary>
    [Serializable]
    public struct DropDownEnum
    {
        /// <summary>
        /// The dropdown values
        /// </summary>
        public List<DropDownItemContainer> DropDownItems;

        /// <summary>
        /// DropDownEnum constructor
        /// </summary>
        /// <param name="items"></param>
        public DropDownEnum(List<DropDownItemContainer> items)
        {
            // Being a struct, a copy still refers to the same item list, so editing the items
            // through any copy affects all of them.
            DropDownItems = items;
        }
    }
}
