/*
 * Holds one wire's setup as a ScriptableObject asset: its type, the GameObject to make physical,
 * mesh resolution, smoothing, thickness, mass, drag, allowed length offset and an elasticity flag.
 * Other code can read the public bounds constants, while the private ones only feed the Range
 * attributes on the serialized fields.
 */
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core.Enums;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings
{
    /// <summary>
    /// CreateAssetMenu lets this asset be created from the Assets &gt; Create menu under the given
    /// path, with "Wire Settings" as the default file name.
    /// </summary>
    [CreateAssetMenu(fileName = "Wire Settings", menuName = "CalriNia/ARES/Systems/Elastic Parts/Wire Settings", order = 0)]
    public class WireSettings : ScriptableObject
    {
        /// <summary>
        /// FlexiblePartsGuiPanel hard-codes the same smoothness and thickness bounds in its slider
        /// mapping, so change both together.
        /// </summary>
        public const int MIN_SMOOTHNESS_FACTOR = 0;
        public const int MAX_SMOOTHNESS_FACTOR = 5;
        public const float MIN_THICKNESS_FACTOR = 0.1f;
        public const float MAX_THICKNESS_FACTOR = 2f;

        /// <summary>
        /// These bounds only feed Range attributes, which clamp in the Inspector; values set from
        /// code are not clamped.
        /// </summary>
        private const int MIN_VERTICES_PER_SEGMENT = 4;
        private const int MAX_VERTICES_PER_SEGMENT = 64;
        private const float MIN_WIRE_MASS = 0.1f;
        private const float MAX_WIRE_MASS = 3f;
        private const float MIN_DRAG = 0f;
        private const float MAX_DRAG = 10f;
        private const float MIN_DISTANCE_OFFSET = 0.01f;
        private const float MAX_DISTANCE_OFFSET = 1f;

        [Tooltip("Type of wire for further generation")]
        [Header("Mesh generation settings")]
        public TypeOfWire typeOfWire;

        [Tooltip("Link to the GameObject wire you're going to make physical")]
        [Header("References")]
        public GameObject targetGameObject;

        /// <summary>
        /// Internal with SerializeField keeps the value saved with the asset and editable in the
        /// Inspector, while code outside this assembly cannot reach it. The default of 24 lies
        /// inside the 4..64 range.
        /// </summary>
        [Tooltip(
            "The number of vertices on each mesh segment. A minimum value will result in a low-polygonal mesh")]
        [Range(MIN_VERTICES_PER_SEGMENT, MAX_VERTICES_PER_SEGMENT)]
        [SerializeField]
        internal int wireVerticesPerSegment = 24;

        /// <summary>
        /// FormerlySerializedAs, here and on thicknessFactor, keeps values from assets saved under
        /// the old field names. Keep it when renaming.
        /// </summary>
        [Tooltip("Curve smoothing, works only with `Other` type wires. If the value is 0, there will be no smoothing on the wire")]
        [FormerlySerializedAs("smoothFactor")]
        [Range(MIN_SMOOTHNESS_FACTOR, MAX_SMOOTHNESS_FACTOR)]
        public int smoothnessFactor = 1;

        /// <summary>
        /// The default of 1 sits inside the 0.1..2 range. The GUI panel's slider maps its 0..1
        /// position onto the same span, so a slider value of 0 gives 0.1 and 1 gives 2.
        /// </summary>
        [Range(MIN_THICKNESS_FACTOR, MAX_THICKNESS_FACTOR)]
        [FormerlySerializedAs("diameterFactor")]
        [Tooltip("Wire diameter factor")]
        public float thicknessFactor = 1;

        /// <summary>
        /// The Range of 0.1..3 stops the Inspector from setting a zero or negative total mass.
        /// </summary>
        [Tooltip("The full mass of wire")]
        [SerializeField]
        [Range(MIN_WIRE_MASS, MAX_WIRE_MASS)]
        internal float massOfWire = 1;

        [Tooltip("Resistance of movement and rotation of the wire in the air, etc.")]
        [Range(MIN_DRAG, MAX_DRAG)]
        [SerializeField]
        internal float drag = 1;

        /// <summary>
        /// The default of 0.5 lies in the 0.01..1 range, so the Inspector cannot set a zero offset.
        /// </summary>
        [Tooltip(
            "Maximum allowable offset in wire length. Use to avoid stretching the wire and unnecessary errors in physics")]
        [Range(MIN_DISTANCE_OFFSET, MAX_DISTANCE_OFFSET)]
        [SerializeField]
        internal float maxDistanceOffset = 0.5f;

        [Tooltip("Changing the settings of the joysticks makes the wire more or less elastic.")]
        public bool elastic = true;
    }
}
