/*
 * Keeps each overlay layer's features in step with the visible map area. It first waits until the
 * active map is loaded, the StaticFeatureObjectManager exists and services are loaded. A loop then
 * runs about three times a second: it derives a bounding box around the map centre and starts a
 * request for that box for each enabled layer provider, unless one is still pending. Results go to
 * MaintainFeatureWindow under the provider's layer name. _runningTasks holds at most one task and
 * its cancellation source per provider.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using Sirenix.OdinInspector;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Maps.GeoJson.Manager
{
    [AbsLog(LogFilePath)]
    public partial class FeatureRequesterInjector : SerializedMonoBehaviour
    {

        private const float MaxLonAngle = 180f;
        private const float MaxLatAngle = 85f;
        
        public void Awake()
        {
            // destroyCancellationToken is cancelled when the component is destroyed, which ends
            // both the initial wait and the polling loop.
            AwakeAsync(destroyCancellationToken).Forget();
        }

        private List<_Absorber.Core.Services.Abstract.IService<_Absorber.Core.Services.Definition.OverlayLayerDefinition>> _services = new();
        private async UniTaskVoid AwakeAsync(CancellationToken token)
        {
            await UniTask.WaitUntil(
                () => _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.IsValidAndLoaded
                      && StaticFeatureObjectManager.Instance != null, 
                cancellationToken: token);
            
            await ServicesLoader.AwaitServicesLoaded(token);

            // The service list is read once, so services registered later are not picked up by
            // this loop.
            _services = ServiceLocator.GetByType<OverlayLayerDefinition>().ToList();

            
            // The loop ends, without restarting, as soon as the active map stops being valid and
            // loaded.
            while (!token.IsCancellationRequested && _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.IsValidAndLoaded)
            {
                try
                {
                    var UV_00_coordinates = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetTopLeftCoordinates();
                    var center = _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetMapCenterLatLong();
                    
                    // The offset is the distance from the centre to the top-left corner in
                    // (longitude, latitude), widened by 1.5. Example: centre lon 10 lat 50 and
                    // top-left (9, 51) give offset (1, -1), then (1.5, -1.5). The two grown
                    // corners are lat 48.5 lon 11.5 and lat 51.5 lon 8.5, so the sign of the
                    // offset does not matter.
                    Vector2 offset = new Vector2((float)center.Longitude, (float)center.Latitude) - UV_00_coordinates;
                    offset *= 1.5f;

                    var builder = new GeoBoundingBoxBuilder();
                    builder.Grow(new LatLon(Math.Clamp(center.Latitude + offset[1], -MaxLatAngle, MaxLatAngle),
                        Math.Clamp(center.Longitude + offset[0], -MaxLonAngle, MaxLonAngle)));
                    builder.Grow(new LatLon(Math.Clamp(center.Latitude - offset[1], -MaxLatAngle, MaxLatAngle),
                        Math.Clamp(center.Longitude - offset[0], -MaxLonAngle, MaxLonAngle)));
                    
                    var bbox = builder.ToGeoBoundingBox();
                    
                    // The as cast yields null for services that are not OverlayLayerService; those
                    // are skipped below, along with services that have no provider.
                    var layerServices = _services.Select(requester => requester as OverlayLayerService);
                    foreach (var layerService in layerServices)
                    {
                        if (layerService?.LayerProvider is null)
                            continue;
                        
                        var requester = layerService.LayerProvider;
                        bool taskStatusExists = _runningTasks.TryGetValue(requester, out var taskToken);
                        // A disabled provider has its layer cleared with an empty collection, and
                        // any in-flight request is cancelled and forgotten.
                        if (!requester.Enabled)
                        {
                            ClearRequesterData(requester);
                            if (taskStatusExists)
                            {
                                taskToken.CancellationTokenSource.Cancel();
                                _runningTasks.Remove(requester);
                            }

                            continue;
                        }
                        
                        if (taskStatusExists)
                        {
                            var status = taskToken.Task.Status;
                            // A pending request is left alone, so a slow provider is asked again
                            // only after its previous request finishes.
                            if (status == UniTaskStatus.Pending)
                                continue;
                            else
                            {
                                _runningTasks.Remove(requester);
                                // Before a fresh request replaces a finished one, the old source
                                // is cancelled if needed and then disposed.
                                if (!taskToken.CancellationTokenSource.IsCancellationRequested)
                                {
                                    taskToken.CancellationTokenSource.Cancel();
                                }
                                taskToken.CancellationTokenSource.Dispose();
                            }
                        }

                        // The source is linked to the component token, so destroying the component
                        // also cancels every request.
                        var tokenSource = CancellationTokenSource.CreateLinkedTokenSource(token);
                        var task = PerformRequestTask(requester, bbox, tokenSource.Token);
                        _runningTasks[requester] = new TaskToken()
                        {
                            Task = task,
                            CancellationTokenSource = tokenSource
                        };
                    }
                }
                catch (Exception e)
                {
                    // An exception is logged and the loop keeps polling on the next tick.
                    Logger.Error(this, $"Error with feature window: {e}");
                }
                
                // SuppressCancellationThrow lets cancellation fall through to the while condition
                // instead of throwing out of the method.
                await UniTask
                    .Delay(333, cancellationToken: token)
                    .SuppressCancellationThrow();
            }

        }
        
        private static async UniTask PerformRequestTask(Core.Maps.Features.IFeatureRequester requester, GeoBoundingBox box, CancellationToken token)
        {
            var collection = await requester.PerformRequest(box, token);
            // A null result leaves the layer's current features untouched.
            if(collection is null)
                return;
            
            StaticFeatureObjectManager.Instance
                .MaintainFeatureWindow(requester.LayerName, collection);
        }


        /// <summary>
        /// Lazy&lt;T&gt; with no factory builds one empty FeatureCollection through its
        /// parameterless constructor, and every clear shares it.
        /// </summary>
        private static readonly Lazy<NetTopologySuite.Features.FeatureCollection> EmptyLazy = new Lazy<NetTopologySuite.Features.FeatureCollection>();
        private static void ClearRequesterData(Core.Maps.Features.IFeatureRequester requester)
        {
            StaticFeatureObjectManager.Instance.MaintainFeatureWindow(requester.LayerName, EmptyLazy.Value);
        }
        
        private readonly Dictionary<Core.Maps.Features.IFeatureRequester, TaskToken> _runningTasks = new();

        /// <summary>
        /// Pairs a provider's request task with the source used to cancel it.
        /// </summary>
        private struct TaskToken
        {
            public UniTask Task;
            public CancellationTokenSource CancellationTokenSource;
        }
        
        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureRequesterInjector>());
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at subsystem registration on play start. Replacing a lazy that has already been
            // used means a logger from an earlier play session is not reused when static fields
            // survive between sessions.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureRequesterInjector>());
            }
        }
        #endregion
    }
}
