/*
 * Wraps a Unity layer index. The setter accepts 0 to 31; for anything else it logs an error and
 * keeps the old value. The struct converts to a single-bit LayerMask and to and from int.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.UnityEngineUtils
{
    [System.Serializable]
    public struct UnityLayer
    {
        /// <summary>
        /// Default physics layer
        /// </summary>
        public static readonly UnityLayer Default = new UnityLayer(0);

        [SerializeField]
        private int _layerIndex;

        public UnityLayer(int value)
        {
            // A struct constructor must assign every field before it calls an instance method, so
            // the field is written directly before validation.
            _layerIndex = value;
            SetLayerIndex(value);
        }

        public int LayerIndex
        {
            get => _layerIndex;
            set => SetLayerIndex(value);
        }

        private void SetLayerIndex(int layerIndex)
        {
            if (layerIndex >= 0 && layerIndex < 32)
            {
                _layerIndex = layerIndex;
            }
            else
            {
                Debug.LogError("Layers can only be determined with a value between 0 and 32");
            }
        }

        /// <summary>
        /// Shifts a single bit into place, so index 5 gives mask value 32.
        /// </summary>
        public LayerMask LayerMask => 1 << _layerIndex;


        public static explicit operator UnityLayer(int layerIndex) => new UnityLayer(layerIndex);

        public static implicit operator int(UnityLayer layer) => layer.LayerIndex;
    }
}
