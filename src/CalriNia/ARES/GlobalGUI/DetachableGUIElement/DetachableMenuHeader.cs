using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.DetachableGUIElement
{
    /// <summary>
    /// Padding component that is used to offset the detacheable component depending on the fact if a header exists or not.
    /// </summary>
    public class DetachableMenuHeader : MonoBehaviour
    {
    }
}
