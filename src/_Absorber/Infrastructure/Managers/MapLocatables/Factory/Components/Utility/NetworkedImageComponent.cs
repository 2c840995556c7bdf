/*
 * A ScriptableObject factory component that, on the server only, attaches a networked image object
 * to a map locatable. It takes a URL builder from the first registered StreetViewService matching
 * the configured service type, gets an image prefab instance from the network object pool, and can
 * give it a new sequence controller that loads once the image IDs exist. It then spawns the object
 * and binds its owner when the locatable finishes building. The asset tracks one current owner:
 * building a new one schedules destruction of the previous, and killing the current one clears it.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Sequence;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locatable.LocatableUtils;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Extensions.MapLocatable;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Network.Components;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System;
using System.Linq;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Utility
{
    [AbsLog]
    [CreateAssetMenu(fileName = "NetworkedImageComponent", menuName = "ScriptableObjects/Factory/Components/NetworkedImageComponent")]
    public class NetworkedImageComponent : MapLocatableComponent
    {
        [SerializeField]
        private GameObject imagePrefab;
        [SerializeReference]
        private ServiceDefinition service;

        [SerializeField]
        [OdinSerialize]
        private ISequenceController _sequenceController;

        [SerializeField] private bool useAltitudeLine;

        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NetworkedImageComponent>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<NetworkedImageComponent>());
        }

        /// <summary>
        /// The last locatable this asset built; it is shared across every build made through this
        /// asset.
        /// </summary>
        private UniversalMapLocatable _currentOwner;

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            //Should only be run on server, the logic that runs when an image updates propagates to all clients
            if (!NetworkManager.Singleton || !NetworkManager.Singleton.IsServer)
                return;

            // The NetworkObject is needed later as the owner passed to the image hook.
            if (!mapLocatable.TryGetComponent(out NetworkObject no))
                return;

            if (_currentOwner != null)
            {
                // A local copy lets the delayed destroy target the old owner after _currentOwner
                // is reassigned below.
                var tempOwner = _currentOwner;
                async UniTaskVoid Destroy()
                {
                    //Delay for a few frames so that image inst network image to locatable hook has time to properly clean up
                    //   it's components
                    await UniTask.DelayFrame(4);
                    MapLocatableManager.Instance.DestroyMapLocatable(tempOwner);
                }

                Destroy().Forget();
            }

            IMapLocatableImageUrlBuilder urlBuilder = null;

            if (service != null)
            {
                // Services are found by the runtime type of the serialized definition; if the
                // first match is not a StreetViewService, the hook gets no builder.
                var streetViewService = ServiceLocator.GetByType(service.GetType()).ToList().FirstOrDefault() as StreetViewService;
                if (streetViewService != null)
                    urlBuilder = streetViewService.UrlBuilder;
            }

            _currentOwner = mapLocatable;

            NetworkObject testInst = NetworkObjectPool.Singleton.GetNetworkObjectWithDespawnOnKill(mapLocatable, imagePrefab);

            if (testInst == null)
                throw new Exception("Critical Error on NetworkImageComponent prefab instance!");

            var imageInst                     = testInst.GetComponent<NetworkImageToLocatableHook>();

            if (urlBuilder != null)
            {
                Logger.Trace(this, "Setting Url Builder of " + urlBuilder.GetType().Name + " for " +
                                     blueprint.BlueprintName);
                imageInst.SetUrlBuilder(urlBuilder);
            }


            if (_sequenceController != null && testInst.TryGetComponent<NetworkImageSequenceController>(out var sequenceInst))
            {
                // A new instance of the configured type is made for each image so controllers
                // share no state; Activator needs a public parameterless constructor.
                sequenceInst.SequenceController = (ISequenceController)Activator.CreateInstance(_sequenceController.GetType());
                Logger.Trace(this, "Setting network image sequence controller to " + sequenceInst.SequenceController.GetType().Name);

                void SequencedImageProperties()
                {
                    var imageProps = mapLocatable.LocatableProperties.GetValueOfProperty<MapLocatableImageUrlProperty>();

                    if (imageProps is { ImageId: not null, SequenceId: not null })
                    {
                        Logger.Trace(this, "Loading sequence for image " + imageProps.ImageId + ", sequence " + imageProps.SequenceId);
                        sequenceInst.LoadSequence(imageProps.ImageId, imageProps.SequenceId);
                    }
                    else
                    {
                        Logger.Trace(this, "No properties are ready yet for image. Awaiting load");
                    }
                }

                // If the image property is not there yet, the handler runs on every properties
                // update and loads the sequence once both ImageId and SequenceId are set.
                if (mapLocatable.LocatableProperties.GetValueOfProperty<MapLocatableImageUrlProperty>() == null)
                    mapLocatable.LocatableProperties.OnPropertiesUpdated += SequencedImageProperties;
                else
                    SequencedImageProperties();
            }
            else
            {
                Logger.Trace(this,"Not setting a sequence controller for " + blueprint.BlueprintName);
            }

            // Spawned only after the URL builder and sequence controller are configured.
            testInst.Spawn();


            // Ownership is bound only once the locatable reports it is fully built.
            mapLocatable.OnFullyBuilt += () =>
            {
                imageInst.SetOwner(no);
                if (useAltitudeLine)
                {
                    imageInst.TargetImageContainer.SetUseAltitudeLine(true);
                }
            };

            mapLocatable.OnKill += (IKillable killed) =>
            {
                // Only clears the field when the killed locatable is still current, so killing a
                // replaced owner leaves the newer one tracked.
                if (mapLocatable == _currentOwner)
                    _currentOwner = null;
            };
        }
    }
}
