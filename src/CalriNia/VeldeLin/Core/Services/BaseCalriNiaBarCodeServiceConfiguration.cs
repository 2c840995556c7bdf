/*
 * A ScriptableObject asset that records which class implementing ICalriNiaBarCodeService is
 * created at runtime, on top of the shared initialization settings inherited from
 * BaseCalnoDexServiceConfiguration.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Adds a Unity Create menu entry that makes an asset named
    /// DefaultCalriNiaBarCodeServiceConfiguration; order 7 places it among the sibling service
    /// configuration entries.
    /// </summary>
    [CreateAssetMenu(
        menuName = "CalriNia/CalnoDex/Default Service Configurations/Bar Code Service",
        fileName = "DefaultCalriNiaBarCodeServiceConfiguration", order = 7)]
    public class BaseCalriNiaBarCodeServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// ByNamespaceFlat groups candidate implementations of ICalriNiaBarCodeService by namespace
        /// in the inspector dropdown.
        /// </summary>
        [Implements(typeof(ICalriNiaBarCodeService), TypeGrouping.ByNamespaceFlat)]
        [SerializeField] [Tooltip("Bar Code Service Class to instantiate at runtime.")]
        private SystemType _barCodeServiceImplementation;
        
        /// <summary>
        /// Other code can only read the chosen type, because the setter is private; the value is
        /// edited through the serialized field in the inspector.
        /// </summary>
        public SystemType BarCodeServiceImplementation { get => _barCodeServiceImplementation;
            private set => _barCodeServiceImplementation = value; }
    }
}
