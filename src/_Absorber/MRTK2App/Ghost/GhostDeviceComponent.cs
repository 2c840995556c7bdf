/*
 * Builds a draggable ghost copy of a map device when the factory initialises the locatable. It
 * instantiates the ghost prefab, asynchronously loads the device's visual mesh under the prefab's
 * ObjectManipulator, and then gives that manipulator a collider matching the mesh. Dragging the
 * real device's render container then drives the DevicePinnedGhost on the mesh. Optional link and
 * measuring-tape helpers are pointed at the real device, mesh renderers are moved to the Default
 * layer, and an altitude line with a ghost material is added when the blueprint has one. Any
 * missing required piece logs an error and stops the remaining setup.
 */
using System;
using System.Linq;
using _Absorber.App.Components.Absorber.Model;
using _Absorber.App.Components.Absorber.Model.Components;
using _Absorber.App.Devices.DeviceLink;
using _Absorber.Core.Extensions.AddressablesUtility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.MRTK2App.Ghost
{
    [AbsLog("")]
    [CreateAssetMenu(fileName = "GhostDevice", menuName = "ScriptableObjects/Factory/DeviceComponents/GhostDevice", order = 1)]
    public class GhostDeviceComponent : MapLocatableComponent
    {
        /// <summary>
        /// Instantiated under the locatable's ComponentContainer; it must contain an
        /// ObjectManipulator, under which the device mesh is loaded.
        /// </summary>
        [SerializeField] private GameObject ghostPrefab;
        /// <summary>
        /// Optional; when unset, the ghost's altitude line keeps its prefab materials.
        /// </summary>
        [SerializeField] private Material ghostAltMat;
        
        /// <summary>
        /// Being async void, it returns to the caller at the first await, so everything from
        /// collider setup onward runs only after the mesh asset has loaded.
        /// </summary>
        public override async void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // instantiate the ghost device
            var ghost = Instantiate(ghostPrefab, mapLocatable.ComponentContainer.transform);
            if (ghost == null)
            {
                Logger.Error(this, "Failed to create GhostDeviceComponent for " + blueprint.BlueprintName);
                return;
            }
            var manipulator = ghost.GetComponentInChildren<ObjectManipulator>();
            if (manipulator == null)
            {
                Logger.Error(this, "Ghost device is missing ObjectManipulator");
                return;
            }

            // Parents the loaded visual to the ghost's manipulator, so dragging the manipulator
            // moves the mesh.
            var mesh = await AddressablesExtensions
                .InstantiateAssetAsync(blueprint.ModelData.visual.AssetReference, manipulator.transform);
            if (mesh == null)
            {
                Logger.Error(this, "Failed to create mesh from " + blueprint.BlueprintName);
                return;
            }
            
            SetupCollider(mesh, manipulator);

            var deviceGhost = SetupGhostManipulator(mapLocatable, mesh);
            if (deviceGhost == null)
            {
                Logger.Error(this, "Failed to create ghost device from " + blueprint.BlueprintName);
                return;
            }

            // Set whenever the blueprint includes any SimpleUIComponent.
            deviceGhost.HasConfirmMenu = blueprint.components.Any(x => x is SimpleUIComponent);
            
            SetupComponents(mapLocatable, deviceGhost, mesh);
            SetRenderers(mesh);
            SetupAltitudeLines(blueprint, manipulator);
        }

        /// <summary>
        /// A MeshCollider on the mesh gets its mesh assigned back to itself and no box is added.
        /// For any other collider a BoxCollider is added to the manipulator's object, and its size
        /// and center are copied only when the mesh's collider is itself a BoxCollider.
        /// </summary>
        private void SetupCollider(GameObject mesh, Component manipulator)
        {
            var col = mesh.GetComponentInChildren<Collider>();
            if (col == null)
            {
                Logger.Error(this, "Mesh was missing Collider component");
                return;
            }
            if (col is MeshCollider mcol)
            {
                mcol.sharedMesh = mcol.sharedMesh;
                return;
            }
            
            var box = manipulator.gameObject.AddComponent<BoxCollider>();
            if (box == null)
            {
                Logger.Error(this, "ObjectManipulator was missing BoxCollider component");
                return;
            }
            if (col is not BoxCollider realBox)
            {
                Logger.Error(this, "mesh was missing BoxCollider component");
                return;
            }
            box.size = realBox.size;
            box.center = realBox.center;
        }

        /// <summary>
        /// The ghost parameter receives the loaded mesh, so DevicePinnedGhost is expected on the
        /// mesh root. Grabbing the real device's render container enables the ghost, and releasing
        /// it ends the ghost drag.
        /// </summary>
        private DevicePinnedGhost SetupGhostManipulator(UniversalMapLocatable mapLocatable, 
             GameObject ghost)
        {
            var deviceGhost = ghost.GetComponent<DevicePinnedGhost>();
            if (deviceGhost == null)
            {
                Logger.Error(this, "ghost was missing DevicePinnedGhost component");
                return null;
            }
            deviceGhost.DeviceRenderer = mapLocatable.RenderContainer;
                    
            var manipulator = mapLocatable.RenderContainer.GetComponent<ObjectManipulator>();
            if (manipulator == null)
            {
                Logger.Error(this, mapLocatable.name + " was missing ObjectManipulator component");
                return null;
            }
            
            manipulator.OnManipulationStarted.AddListener(_ =>
            {
                deviceGhost.EnableGhost();
            });
            manipulator.OnManipulationEnded.AddListener(_ => deviceGhost.EndGhostDrag());
            return deviceGhost;
        }

        private void SetupComponents(UniversalMapLocatable mapLocatable, 
            DevicePinnedGhost deviceGhost, GameObject mesh)
        {
            // Both helpers are optional and wired only if found under the ghost; the link runs
            // from the real device's render container to the ghost mesh.
            var deviceLink = deviceGhost
                .GetComponentInChildren<DeviceLinkVisualController>();
            if (deviceLink != null)
            {
                deviceLink.anchor = mapLocatable.RenderContainer.transform;
                deviceLink.pivot = mesh.transform;
            }
            var measureTape = deviceGhost.GetComponentInChildren<MeasuringTapeDisplayGhost>();
            if (measureTape != null)
            {
                measureTape.Target2 = mapLocatable;
                // The tape measures to the real locatable and starts out marked as grabbed.
                measureTape.IsGrabbed = true;
            }
        }

        private static void SetRenderers(GameObject mesh)
        {
            var renData = mesh.GetComponentsInChildren<Renderer>();
            if(renData == null) return;
            foreach (var ren in renData)
            {
                if(ren == null) continue;
                // Layer 0 is Unity's Default layer; every renderer in the loaded mesh is moved
                // there.
                ren.gameObject.layer = 0;
            }
        }

        private void SetupAltitudeLines(MapLocatableFactoryBlueprint blueprint, 
            ObjectManipulator manipulator)
        {
            // Only the first AltitudeLineComponent is used; with none, the ghost gets no altitude
            // line.
            var altitude = blueprint.components.OfType<AltitudeLineComponent>()
                .FirstOrDefault();
            if (altitude == null) return;

            var newAltitude = Instantiate(altitude.AltitudeLinePrefab, 
                manipulator.transform);
            if (ghostAltMat == null)
            {
                return;
            }

            // Matches by material name, ignoring case, so a material named "ToolTip_Bg" would be
            // swapped for the ghost material.
            newAltitude.gameObject.GetComponentsInChildren<Renderer>()
                .Where(x => x.material.name.Contains("Tooltip", StringComparison.OrdinalIgnoreCase))
                .ToList()
                .ForEach(x => x.sharedMaterial = ghostAltMat);
        }
        
        /// <summary>
        /// Created on first use from ZLog, not when the type loads.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;
        
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<GhostDeviceComponent>());

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration when play starts; if static state kept a logger from
            // a previous session, a new lazy is installed so it is rebuilt.
            if(_loggerLazy.IsValueCreated) 
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GhostDeviceComponent>());
        }
    }
}
