using System;
using _Absorber.App.Components.Absorber.Model.Components;
using _Absorber.App.Network.Components;
using _Absorber.Core.Config;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.MRTK2App.Interactables.Utility;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Absorber.Player
{
    /// <summary>
    /// Unit blueprints of the app's content (in the toolbox bundle, addressed by their GUIDs; their assets are not in the
    /// repo), each listing 006's locatable components as its asset would: an infantry unit (grounded, grabbed to move
    /// by whichever peer takes it but not below ground, with its altitude line, NATO tooltip and asset menu), an observer (hidden below zoom 12, with its field of
    /// view) and a beacon placed by map pins.
    /// </summary>
    public static class AbsorberUnits
    {
        public static readonly Guid InfantryBlueprint = new("3c8a1f5e-2b7d-4e90-a6c1-5d4e3f2a1b09");
        public static readonly Guid ObserverBlueprint = new("7e2d9b40-1c6a-4f83-b5e2-0a9c8d7e6f51");
        public static readonly Guid BeaconBlueprint = new("a41f6c2d-9e3b-47d0-8c5a-6b1e2d3f4a72");
        /// <summary>Hostile land unit, infantry.</summary>
        public static readonly SymbolIdentificationCode InfantryCode = new("30061000001211000000");

        public static void Register()
        {
            var line = Engine.CreatePrefab("AltitudeLine");
            var altitudeLine = Component<AltitudeLineComponent>();
            altitudeLine.AltitudeLinePrefab = line;
            altitudeLine.GroundedLinePrefab = line;
            var tooltip = Component<NatoTooltipComponent>();
            AbsorberScenes.Set(tooltip, "_tooltipFactory", AbsorberNatoTooltips.CreateFactory(InfantryCode));
            AbsorberScenes.Set(tooltip, "_objectManipulatorInjection", new ObjectManipulatorComponent());
            var infantry = Blueprint("Infantry", InfantryBlueprint, PositioningStrategies.Static, Component<GroundedLocatableComponent>(),
                Component<GrabToMoveComponent>(), Component<NetworkedGrabToMoveComponent>(), Component<AboveGroundGrabConstraint>(), altitudeLine, tooltip, AbsorberAssetMenu.CreateComponent());
            infantry.canBeManipulated = true;
            // A shared unit: its asset menu tracks it by its network object.
            infantry.skeletonPrefab = AbsorberDevices.CreateNetworkedSkeleton<UniversalMapLocatable>("UnitSkeleton");
            infantry.symbolIdentificationCode = InfantryCode;

            var fieldOfView = Engine.CreatePrefab("FieldOfView");
            var provider = fieldOfView.AddComponent<FoVCamDataProvider>();
            AbsorberScenes.Set(provider, "depthCam", fieldOfView.AddComponent<Camera>());
            AbsorberScenes.Set(provider, "depthCamTarget", new RenderTexture(512, 512, 24) { isPowerOfTwo = true });
            AbsorberScenes.Set(provider, "depthShader", new ComputeShader { name = "FieldOfViewDepth" });
            var view = Component<FieldOfViewComponent>();
            AbsorberScenes.Set(view, "FoVPrefab", fieldOfView);
            Blueprint("Observer", ObserverBlueprint, PositioningStrategies.Static, Component<HideAtZoomLevelComponent>(), view);

            Blueprint("Beacon", BeaconBlueprint, PositioningStrategies.Pin);
        }

        static MapLocatableFactoryBlueprint Blueprint(string name, Guid address, PositioningStrategies strategy, params MapLocatableComponent[] components)
        {
            var blueprint = ScriptableObject.CreateInstance<MapLocatableFactoryBlueprint>();
            blueprint.name = name;
            AbsorberScenes.Set(blueprint, "_blueprintAddress", address);
            AbsorberScenes.Set(blueprint, "blueprintEnglishName", name);
            blueprint.skeletonPrefab = AbsorberLocatables.CreateMarkerSkeleton();
            blueprint.positionsStrategy = strategy;
            blueprint.defaultLocationAuthority = LocationAuthority.Self;
            // A toolbox item (saved with the scene, removed by "delete all").
            blueprint.metadata["tag"] = AbsConstants.ToolboxTag;
            blueprint.components = new(components);
            var model = ScriptableObject.CreateInstance<AbsorberModelDataSO>();
            AbsorberScenes.Set(model, "visualReference", new AssetReference(AbsorberContent.MarkerVisual.ToString("N")));
            AbsorberScenes.Set(model, "Size", Vector3.one);
            blueprint.SetModelData(model);
            Addressables.RegisterAsset("Units/" + name, blueprint, address.ToString("N"), "Blueprint");
            Addressables.AddToBundle(AbsorberContent.ToolboxBundle, "Units/" + name);
            return blueprint;
        }

        static T Component<T>() where T : MapLocatableComponent
        {
            var component = ScriptableObject.CreateInstance<T>();
            component.name = typeof(T).Name;
            return component;
        }
    }
}
