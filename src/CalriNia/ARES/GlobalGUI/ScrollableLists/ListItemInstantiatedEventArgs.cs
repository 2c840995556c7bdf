using System;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Passes the GameObject of the instantiated list item to event subscribers.
    /// </summary>
    public class ListItemInstantiatedEventArgs : EventArgs
    {
        /// <summary>
        /// The GameObject of the instantiated list item.
        /// </summary>
        public readonly GameObject ListItemGameObject;

        /// <summary>
        /// Stores the reference as given; null is not rejected.
        /// </summary>
        public ListItemInstantiatedEventArgs(GameObject instantiatedListItem)
        {
            ListItemGameObject = instantiatedListItem;
        }
    }
}
