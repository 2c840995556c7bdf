using UnityEngine;

namespace CalriNia.ARES.Pro.AssemblyExtension
{
    /// <summary>
    /// A MonoBehaviour that serves as a target for Zenject bindings.
    /// </summary>
    public class AssemblyExtensionZenjectBindingTarget : MonoBehaviour
    {
    }
}
