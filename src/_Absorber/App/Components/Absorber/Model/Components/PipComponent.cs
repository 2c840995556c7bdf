/*
 * Builds the pip visual for a device: a prefab under the component container, with the blueprint's
 * model loaded asynchronously into it. The loaded mesh is scaled to a fixed target footprint,
 * turned 180 degrees about Y, and given a fitted box collider and a single copy of the pip
 * material. When the blueprint also has a FullMenuDeviceComponent, the pip is linked to the
 * telemetry menu's hover handlers.
 */
using System.Linq;
using _Absorber.App.Components.Devices.Pip;
using _Absorber.App.Components.Generic.Telemetry;
using _Absorber.App.MapLocatables.Components;
using _Absorber.Core.Events;
using _Absorber.Core.Extensions.AddressablesUtility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.App.Markers.Utility;
using UnityEngine;
using System;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [AbsLog]
    [CreateAssetMenu(fileName = "PipComponent", menuName =  "ScriptableObjects/Factory/Components/PipDevice", order = 1)]
    public class PipComponent : MapLocatableComponent
    {
        public GameObject pipPrefab;
        [SerializeField] private Material _pipMat;
        [SerializeField] private int scaleToZoomCurve;
        [SerializeField] private float visualMinScale;
        [SerializeField] private float visualMaxScale;
        [SerializeField, Tooltip("Maximum Height The Pip can be on in unity space")] private float maxHight = 1f;

        /// <summary>
        /// Target footprint in local units; x is used for both width and depth, and y for height.
        /// </summary>
        private static readonly Vector2 TargetScale = new Vector2(0.025f, 0.035f);
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<PipComponent>);
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<PipComponent>);
            }
        }

        /// <summary>
        /// This is async void, so the factory does not wait for it, and the pip exists without a
        /// mesh until the model load finishes.
        /// </summary>
        public override async void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Each pip gets one material copy, shared by all its renderers, so changes to it reach
            // neither the asset nor other pips.
            Material mat = new Material(_pipMat);

            var pip = Instantiate(pipPrefab, mapLocatable.ComponentContainer.transform);
            GenericDevicePip pipScript = pip.GetComponentInChildren<GenericDevicePip>();

            // get mesh for model
            GameObject meshGo = await blueprint.ModelData.visual.AssetReference.InstantiateAssetAsync(pipScript.VisualHolder);
            // After a failed load the instantiated pip prefab stays in place without a mesh,
            // scaling or telemetry link.
            if (meshGo == null)
            {
                Logger.Error(this, "Failed to create mesh from " + blueprint.name);
                return;
            }
            pipScript.PipMesh = meshGo;
            pipScript.maxPipHeight = maxHight;
            ModelScaleToZoom scaleToZoom = pipScript.VisualHolder.GetComponent<ModelScaleToZoom>();
            if (scaleToZoom != null)
            {
                scaleToZoom.Init(scaleToZoomCurve, visualMinScale, visualMaxScale);
            }

            // Added before RescaleMesh, which sets its center and size.
            var bounds = pip.AddComponent<BoxCollider>();
            float scaleFactor = RescaleMesh(blueprint, pip, bounds);
            pipScript.SetScaleFactor(scaleFactor);

            // set mats
            foreach (Renderer meshRenderer in meshGo.GetComponentsInChildren<Renderer>())
            {
                Material[] materialArray = meshRenderer.sharedMaterials;
                for (int i = 0; i < materialArray.Length; i++)
                {
                    materialArray[i] = mat;
                }
                // Assigning sharedMaterials keeps Unity from making per-renderer material
                // instances, and every slot is replaced.
                meshRenderer.sharedMaterials = materialArray;
            }

            FullMenuDeviceComponent fullMenuDeviceComponent = blueprint.components.OfType<FullMenuDeviceComponent>().FirstOrDefault();
            if (fullMenuDeviceComponent != null)
            {
                var telemetry = mapLocatable.UIContainer.GetComponentInChildren<GenericTelemetryMenu>();
                telemetry.PipTransform = pip.transform;
                mapLocatable.EventHandler.SubscribeToEvent(EventType.OnHoverStart, telemetry.HoverStart);
                mapLocatable.EventHandler.SubscribeToEvent(EventType.OnHoverEnd, telemetry.HoverEnded);
            }
        }


        /// <summary>
        /// Example: model bounds centered at (0,0.5,0) with size (1,1,2) rotate to min (-0.5,0,-1)
        /// and max (0.5,1,1); the per-axis scales are 0.025, 0.035 and 0.0125, so the uniform scale
        /// is 0.0125.
        /// </summary>
        private float RescaleMesh(MapLocatableFactoryBlueprint blueprint, GameObject pipGameObject, BoxCollider boxCollider)
        {
            Quaternion rot = Quaternion.Euler(0, 180, 0);
            ModelBounds modelBounds = blueprint.ModelData.ModelBounds;
            var bounds = new Bounds(modelBounds.Center, modelBounds.Size);

            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rot, Vector3.one);

            // A default Bounds starts as a zero-size box at the origin, so the origin always lies
            // inside the encapsulated result.
            var rotatedBounds = new Bounds();
            rotatedBounds.Encapsulate(matrix * bounds.max);
            rotatedBounds.Encapsulate(matrix * bounds.min);

            var meshSize = rotatedBounds.size;
            var scale = new Vector3(TargetScale.x / meshSize.x, TargetScale.y / meshSize.y, TargetScale.x / meshSize.z);
            float uniformScale = Mathf.Min(scale.x, Mathf.Min(scale.y, scale.z));
            // This is infinite only when the size is zero on every axis, since any finite axis
            // wins the Min.
            if (float.IsInfinity(uniformScale))
                uniformScale = 0.01f;
            
            // Get offset by closest point and scale.
            var newZPos = -rotatedBounds.ClosestPoint(rotatedBounds.center - (Vector3.back * 1000)) * uniformScale;
            var uniformScaleVector = Vector3.one * uniformScale;
            
            // Set the pip's transform values
            pipGameObject.transform.SetLocalPositionAndRotation(newZPos, rot);
            pipGameObject.transform.localScale = uniformScaleVector;
            
            // Update the collider
            boxCollider.center = rotatedBounds.center;
            boxCollider.size = rotatedBounds.size;

            return uniformScale;
        }
    }
}
