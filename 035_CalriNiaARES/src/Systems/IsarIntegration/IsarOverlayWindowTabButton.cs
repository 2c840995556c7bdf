using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// Prefab of one tab button in the Isar overlay window's header.
    /// </summary>
    public class IsarOverlayWindowTabButton : MonoBehaviour
    {
    }
}
