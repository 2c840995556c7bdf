/*
 * Sets up a tooltip for a map locatable from its blueprint. A serialized factory builds the
 * tooltip from the blueprint's symbol code, and the tooltip is parented under the locatable's UI
 * container and labelled. It then either gets a bounding box with a manipulation swapper or has
 * manipulation turned off through an injected component.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.Serialization;
using UnityEngine;
using System;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [AbsLog]
    [CreateAssetMenu(fileName = "ToolTip", menuName =  "ScriptableObjects/Factory/Components/NatoTooltip", order = 1)]
    public class NatoTooltipComponent : TooltipComponentBase
    {
        [SerializeField, OdinSerialize] 
        private ITooltipFactory _tooltipFactory;
        [OdinSerialize]
        private IObjectManipulatorComponent _objectManipulatorInjection;

        public Material hoverMaterial;
        public Material grabMaterial;
        private static Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<NatoTooltipComponent>);
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs when play starts, before any scene loads; if a logger was created in an earlier
        /// session, the Lazy is replaced so the next access fetches a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<NatoTooltipComponent>);
            }
        }

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            ITooltip tooltip = _tooltipFactory.BuildTooltip(mapLocatable, blueprint.symbolIdentificationCode);

            GameObject tooltipGameObject = tooltip.GameObject;
            // Passing false keeps the tooltip's local position, rotation and scale relative to the
            // new parent.
            tooltipGameObject.transform.SetParent(mapLocatable.UIContainer.transform, false);

            // A "tooltip" metadata entry overrides the label; otherwise the blueprint name is
            // shown.
            tooltip.TooltipLabel = blueprint.metadata.TryGetValue("tooltip", out object tooltipText) 
                ? tooltipText.ToString()
                : blueprint.BlueprintName;

            tooltip.UnitNumberPlateText = "";

            // forceBoundingBox gives a box even to blueprints that cannot be manipulated; the
            // swapper's Init runs only after SetUpBoundingBox has wired its fields.
            if (blueprint.canBeManipulated || blueprint.forceBoundingBox)
            {
                ObjectManipulationSwapper swapper = SetUpBoundingBox(blueprint, mapLocatable, tooltipGameObject);
                swapper.Init();
            }
            else
            {
                _objectManipulatorInjection.DisableComponent(tooltip.GameObject);
            }

            if(mapLocatable.PrimaryRenderLayerElement != null)
                tooltipGameObject.GetComponentInChildren<RenderLayerElement>().SetElementParent(mapLocatable.PrimaryRenderLayerElement);
        }

        protected ObjectManipulationSwapper SetUpBoundingBox(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable,
            GameObject source)
        {
            ObjectManipulationSwapper script;
            // Both lookups include inactive children, and the first match of each is used.
            var boxCollider = source.GetComponentInChildren<BoxCollider>(true);
            var boundingBox = source.GetComponentInChildren<LocatableBoundingBox>(true);
            
            boundingBox.InitBoundingBox(mapLocatable);
            _objectManipulatorInjection.InitComponent(blueprint, mapLocatable, boxCollider.gameObject, 
                Vector3.one, Vector3.zero);

            // The ObjectManipulator is read from the collider's GameObject only after the injected
            // component has been initialised on it.
            var objectManipulator = boxCollider.GetComponent<ObjectManipulator>();
            if (!boxCollider.gameObject.TryGetComponent(out script))
            {
                script = boxCollider.gameObject.AddComponent<ObjectManipulationSwapper>();
            }

            // Manipulating the box moves the locatable's render container rather than the tooltip
            // itself.
            objectManipulator.HostTransform = mapLocatable.RenderContainer.transform;
            script.hostManipulator = mapLocatable;
            script.objectManipulator = objectManipulator;

            MeshRenderer meshRenderer = boxCollider.gameObject.GetComponentInChildren<MeshRenderer>(true);
            // Cleanup is tied to the locatable's kill event rather than to the tooltip's lifetime.
            mapLocatable.OnKill += _ => script.Clean();

            return script;
        }
    }
}
