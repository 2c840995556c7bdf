using UnityEngine;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
    /// <summary>
    /// A component that supplies the entries of a list view: whether its source is bound yet and
    /// how many entries it holds.
    /// </summary>
    public abstract class ListEntriesProvider : MonoBehaviour
    {
        public abstract bool IsInitialized { get; }

        public abstract int Count { get; }
    }
}
