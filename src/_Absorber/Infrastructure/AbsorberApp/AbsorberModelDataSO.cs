/*
 * Stores a model's visual asset, type, anchor transforms and bounds as a Unity asset, and rebuilds
 * the runtime ModelData from them. SetData copies a ModelData into the serialized fields, and
 * GetData builds a new ModelData from those fields. GetData recomputes the point-of-view camera
 * anchors with GeneratePovAnchors each time instead of copying them. Each anchor comes from its
 * custom field when that is set. Otherwise it comes from per-type default tables scaled by the
 * model's top height and forward depth, and for third person it is also clamped to per-type
 * limits.
 */
using System.Collections.Generic;
using _Absorber.Core.Extensions.TransformUtility;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace _Absorber.Infrastructure.AbsorberApp
{
    public class AbsorberModelDataSO : ScriptableObject
    {
        [SerializeField] private AssetReference visualReference;
        [SerializeField] private Model.ModelType Type;
        [SerializeField] private Vector3 TopPosition;
        [SerializeField] private Vector3 TopRotation;
        /// <summary>
        /// Scales default to one so a freshly created asset isn't zero-sized.
        /// </summary>
        [SerializeField] private Vector3 TopScale = Vector3.one;
        
        [SerializeField] private Vector3 BottomPosition;
        [SerializeField] private Vector3 BottomRotation;
        [SerializeField] private Vector3 BottomScale = Vector3.one;
        
        [SerializeField] private Vector3 ForwardPosition;
        [SerializeField] private Vector3 ForwardRotation;
        [SerializeField] private Vector3 ForwardScale = Vector3.one;
        
        [SerializeField] private Vector3 Center;
        [SerializeField] private Vector3 Size;

        /// <summary>
        /// All zeros means unset and makes GeneratePovAnchors fall back to the type defaults, so an
        /// anchor deliberately placed at the origin can't be stored. SetData leaves these two
        /// fields untouched.
        /// </summary>
        [SerializeField] private Vector3 CustomFirstPersonAnchor = Vector3.zero;
        [SerializeField] private Vector3 CustomThirdPersonAnchor = Vector3.zero;
        
        public void SetData(ModelData data)
        {
            visualReference = data.visual.AssetReference;
            Type = data.type;

            TopPosition = data.Positions.TopAnchor.LocalPosition;
            TopRotation = data.Positions.TopAnchor.LocalRotation;
            TopScale = data.Positions.TopAnchor.LocalScale;
            BottomPosition = data.Positions.BottomAnchor.LocalPosition;
            BottomRotation = data.Positions.BottomAnchor.LocalRotation;
            BottomScale = data.Positions.BottomAnchor.LocalScale;
            ForwardPosition = data.Positions.ForwardAnchor.LocalPosition;
            ForwardRotation = data.Positions.ForwardAnchor.LocalRotation;
            ForwardScale = data.Positions.ForwardAnchor.LocalScale;

            Center = data.ModelBounds.Center;
            Size = data.ModelBounds.Size;
        }
        
        public ModelData GetData()
        {
            return new ModelData(new ModelVisuals(visualReference),Type,
                new ModelPositions(new TransformLocalData(TopPosition, TopRotation, TopScale), 
                    new TransformLocalData(BottomPosition, BottomRotation, BottomScale),
                    new TransformLocalData(ForwardPosition, ForwardRotation, ForwardScale)),
                new ModelBounds(Center, Size), GeneratePovAnchors());
        }

        /// <summary>
        /// Both generated anchors have an x of zero. A ModelType missing from the tables below
        /// would throw KeyNotFoundException.
        /// </summary>
        public POVAnchors GeneratePovAnchors()
        {
            var firstPersonAnchorOffset = _defaultFirstPersonOffset;
            var thirdPersonAnchorOffset = _defaultFirstPersonOffset;

            // Using Approximately on each component treats a near-zero custom vector as unset.
            if (Mathf.Approximately(CustomFirstPersonAnchor.x, 0f) && Mathf.Approximately(CustomFirstPersonAnchor.y, 0f) && Mathf.Approximately(CustomFirstPersonAnchor.z, 0f))
            {
                // Personal models use the fixed eye offset (0, 1.8, 0.2), whatever the model's own
                // size.
                if (Type == Model.ModelType.Personal)
                {
                    firstPersonAnchorOffset = DefaultFirstPersonAnchors[Type];
                }
                else
                {
                    // Other types scale the table's y by the top anchor height and its z by the
                    // forward anchor depth. A Vehicle with TopPosition.y 2 and ForwardPosition.z 3
                    // gets (0, 2*0.9, 3*1) = (0, 1.8, 3). Types mapped to the default offset get y
                    // = TopPosition.y*0.5 and z = 0.
                    firstPersonAnchorOffset = new Vector3(0, TopPosition.y *  DefaultFirstPersonAnchors[Type].y, ForwardPosition.z * DefaultFirstPersonAnchors[Type].z);
                }
            }
            else
            {
                firstPersonAnchorOffset = CustomFirstPersonAnchor;
            }

            if (Mathf.Approximately(CustomThirdPersonAnchor.x, 0f) && Mathf.Approximately(CustomThirdPersonAnchor.y, 0f) && Mathf.Approximately(CustomThirdPersonAnchor.z, 0f))
            {
                // Third person uses the same scaling and then clamps. The same Vehicle gives (0,
                // 2*4, 3*-8) = (0, 8, -24), which clamps into y 2.5..4 and z -15..-7 to become (0,
                // 4, -15).
                thirdPersonAnchorOffset = ClampAnchor(
                    new Vector3(0, TopPosition.y * DefaultThirdPersonAnchors[Type].y,
                        ForwardPosition.z * DefaultThirdPersonAnchors[Type].z),
                    DefaultAnchorLimits[Type].min, DefaultAnchorLimits[Type].max);
            }
            else
            {
                thirdPersonAnchorOffset = CustomThirdPersonAnchor;
            }
            
            return new POVAnchors(firstPersonAnchorOffset, thirdPersonAnchorOffset);
        }
        
        private Vector3 ClampAnchor(Vector3 value, Vector3 minAnchor, Vector3 maxAnchor )
        {
            // Each axis's limits are put in order before clamping because some pairs list the
            // larger bound as min: Helicopter z has min -12 and max -15, which clamps into
            // -15..-12. x is forced to zero.
            return new Vector3(0, Mathf.Clamp(value.y, Mathf.Min(minAnchor.y, maxAnchor.y), Mathf.Max(minAnchor.y, maxAnchor.y)),  Mathf.Clamp(value.z, Mathf.Min(minAnchor.z, maxAnchor.z), Mathf.Max(minAnchor.z, maxAnchor.z)));
        }

        /// <summary>
        /// Shared fallback for types that have no specific first-person eye position.
        /// </summary>
        private static readonly Vector3 _defaultFirstPersonOffset = new Vector3(0, .5f, 0);
        private static readonly Dictionary<Model.ModelType, Vector3> DefaultFirstPersonAnchors = new Dictionary<Model.ModelType, Vector3>
        {
            { Model.ModelType.None, _defaultFirstPersonOffset },
            { Model.ModelType.Personal, new Vector3(0,1.8f, .2f) },
            { Model.ModelType.Vehicle, new Vector3(0, .9f, 1) },
            { Model.ModelType.Helicopter, _defaultFirstPersonOffset },
            { Model.ModelType.Drone, _defaultFirstPersonOffset },
            { Model.ModelType.AerialVehicle, _defaultFirstPersonOffset },
            { Model.ModelType.Static, _defaultFirstPersonOffset },
            { Model.ModelType.Enemy, _defaultFirstPersonOffset },
        };
        
        private static readonly Vector3 _defaultThirdPersonOffset =  new Vector3(0, 1.9f, -4);
        private static readonly Dictionary<Model.ModelType, Vector3> DefaultThirdPersonAnchors = new Dictionary<Model.ModelType, Vector3>
        {
            { Model.ModelType.None, _defaultThirdPersonOffset },
            { Model.ModelType.Personal, _defaultThirdPersonOffset },
            { Model.ModelType.Vehicle, new Vector3(0, 4, -8) },
            { Model.ModelType.Helicopter, _defaultThirdPersonOffset },
            { Model.ModelType.Drone, _defaultThirdPersonOffset },
            { Model.ModelType.AerialVehicle, new Vector3(0, 2, -8) },
            { Model.ModelType.Static, _defaultThirdPersonOffset },
            { Model.ModelType.Enemy, _defaultThirdPersonOffset },
        };
        
        private static readonly Vector3 _defaultMinAnchor = new Vector3(0, 2.5f, -6);
        private static readonly Vector3 _defaultMaxAnchor = new Vector3(0, 2.85f, -5);
 
        /// <summary>
        /// Per-type bounds for the generated third-person anchor, applied only to y and z.
        /// </summary>
        private static readonly Dictionary<Model.ModelType, (Vector3 min, Vector3 max)> DefaultAnchorLimits = new Dictionary<Model.ModelType, (Vector3 min, Vector3 max)>
        {
            { Model.ModelType.None, (_defaultMinAnchor, _defaultMaxAnchor) },
            { Model.ModelType.Personal, (new Vector3(0, 2, -7), new Vector3(0, 2.85f, -6)) },
            { Model.ModelType.Vehicle, (new Vector3(0, 2.5f, -15), new Vector3(0, 4, -7)) },
            { Model.ModelType.Helicopter, (new Vector3(0, 7, -12), new Vector3(0, 10, -15)) },
            { Model.ModelType.Drone, (_defaultMinAnchor, _defaultMaxAnchor) },
            { Model.ModelType.AerialVehicle, (new Vector3(0,10,-45), new Vector3(0,20,-80)) },
            { Model.ModelType.Static, (_defaultMinAnchor, _defaultMaxAnchor) },
            { Model.ModelType.Enemy, (_defaultMinAnchor, _defaultMaxAnchor) },
        };
    }
}
