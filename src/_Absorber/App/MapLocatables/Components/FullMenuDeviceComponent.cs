/*
 * Builds a telemetry menu for each locatable the asset is applied to: it instantiates the prefab
 * under the UI container, points every solver in it at the render container and binds the
 * locatable's hover events to the menu's GenericTelemetryMenu. Each InitComponent call creates its
 * own menu instance, so one asset can serve many locatables.
 */
using _Absorber.Core.Events;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using _Absorber.App.Components.Generic.Telemetry;
using _Absorber.Core.Events.Absorber;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.MapLocatables.Components
{
    /// <summary>
    /// The asset holds only the prefab reference; all per-locatable state lives on the instantiated
    /// menu.
    /// </summary>
    [CreateAssetMenu( fileName = "TelemetryMenu", menuName = "ScriptableObjects/Factory/DeviceComponents/TelemetryMenu", order = 1 )]
    public class FullMenuDeviceComponent : MapLocatableComponent
    {
        [SerializeField]
        private GameObject menuPrefab;
        
        public override void InitComponent( MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable )
        {
            // Every solver in the menu, inactive ones included, is pointed at the render container
            // so the panel follows the rendered model.
            GameObject menu = Instantiate(this.menuPrefab, mapLocatable.UIContainer.transform);
            menu.name = "TelemetryMenu";
            foreach(SolverHandler solverHandler in menu.GetComponentsInChildren<SolverHandler>(true))
            {
                solverHandler.TransformOverride = mapLocatable.RenderContainer.transform;
            }
            // The prefab root must carry GenericTelemetryMenu, since the hover handlers below are
            // bound directly to this component.
            GenericTelemetryMenu component   = menu.GetComponent<GenericTelemetryMenu>();
            // Hover start and end on the locatable drive the telemetry panel's visibility.
            mapLocatable.EventHandler.SubscribeToEvent(EventType.OnHoverStart, component.HoverStart);
            mapLocatable.EventHandler.SubscribeToEvent(EventType.OnHoverEnd, component.HoverEnded);
            component.RenderTransform = mapLocatable.RenderContainer.transform;
        }
    
    }
}
