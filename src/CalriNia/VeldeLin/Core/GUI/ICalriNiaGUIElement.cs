/*
 * Exposes the Unity GameObject behind a GUI element, so handlers of GUI events can reach the
 * element's scene object.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Core.GUI
{
    public interface ICalriNiaGUIElement
    {
        GameObject GameObject { get; }
    }
}
