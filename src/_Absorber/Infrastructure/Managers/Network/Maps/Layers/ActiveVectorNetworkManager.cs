/*
 * On the server, each registered layer requester runs a polling loop that fetches a feature
 * collection, caches it, and reconciles it into that requester's feature database, which is built
 * over the two network lists. Reconciliation keeps only point features inside a padded map
 * viewport, spreads its work across frames, and is throttled by a per-requester cooldown flag and
 * cancellation source. Clients subscribe to list changes, and on spawn they push the features
 * already in the lists into the visualizer. Each map update rebuilds the viewport and re-runs
 * reconciliation for every requester. Awake must create the lists before spawn, spawn starts the
 * loops, and despawn disposes the databases.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ActiveFeatures;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Layers;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Utils;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Geospatial;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Stopwatch = System.Diagnostics.Stopwatch;
using DAF = _Absorber.Core.Maps.ActiveFeatures;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    // ReSharper disable once ClassWithVirtualMembersNeverInherited.Global
    [AbsLog]
    public partial class ActiveVectorNetworkManager : AbsorberNetworkSingleton<ActiveVectorNetworkManager>
    {
        #region Static Vars

        /// <summary>
        /// The logger is created on first use rather than when the type loads.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<ActiveVectorNetworkManager>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at the start of each play session; a lazy whose value was already created is
            // replaced so the logger is fetched again instead of reusing one from an earlier
            // session.
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<ActiveVectorNetworkManager>);
        }

        #endregion
        
        /// <summary>
        /// Registration order is kept, and RegisterLayer rejects duplicates, so each requester gets
        /// one loop per spawn.
        /// </summary>
        private readonly List<IActiveLayerRequester> _requestersServerOnly = new();
        /// <summary>
        /// This holds the latest collection per requester, or an empty collection after a failed
        /// request. It has no entry until the first request finishes, and until then
        /// UpdateRenderView starts no pass.
        /// </summary>
        private readonly Dictionary<IActiveLayerRequester,DAF.ActiveFeatureCollection> _activeFeatures = new();
        /// <summary>
        /// Each source is linked to the despawn token and is cancelled when its requester is
        /// disabled or a newer pass replaces it.
        /// </summary>
        private readonly Dictionary<IActiveLayerRequester, CancellationTokenSource> _updateSources = new();
        /// <summary>
        /// The flag is true while a pass runs and for 500 ms after it ends; UpdateRenderView
        /// ignores enabled requesters while it is set.
        /// </summary>
        private readonly Dictionary<IActiveLayerRequester, bool> _layerCooldowns = new();
        private readonly Dictionary<IActiveLayerRequester,RequesterFeatureDatabase> _serverFeatureDatabases = new();

        /// <summary>
        /// These are created in Awake so they exist before OnNetworkSpawn subscribes to their
        /// change events.
        /// </summary>
        private NetworkBatchedList<DAF.ActiveFeatureId, DAF.ActiveFeatureGeometry> _featureLocations;
        private NetworkList<DAF.ActiveFeature> _featureData;

        #region Unity Editor Variables

        [SerializeField]
        private ActiveVectorLayerVisualizer visualizer;

        #endregion


        #region Netcode

        public override void Awake()
        {
            base.Awake();
            _featureLocations =  new NetworkBatchedList<DAF.ActiveFeatureId, DAF.ActiveFeatureGeometry>();
            _featureData = new NetworkList<DAF.ActiveFeature>();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            if (IsServer)
            {
                // The server starts from empty locations before the loops repopulate them.
                _featureLocations.Clear();
                RequesterUpdateLoopEntry();
                SpawnAsync(despawnCancellationToken).Forget();
            }
            
            _featureLocations.OnListChanged += OnLocationListChanged;
            _featureData.OnListChanged += OnFeatureListChanged;
            
            // Change handlers only see later edits, so a client renders what the lists already
            // hold here. The location lookup expects every feature id to have an entry.
            if (!IsClient) return;
            foreach (var feature in _featureData)
            {
                visualizer.AddFeature(feature);
                visualizer.UpdateFeatureGeometry(feature.Id, _featureLocations[feature.Id]);
            }
        }

        private async UniTaskVoid SpawnAsync(CancellationToken token)
        {
            await UniTask.WaitUntil(() => 
                ActiveMap.IsValidAndLoaded, 
                cancellationToken: token);
            
            if (token.IsCancellationRequested)
                return;
            
            // The viewport needs the map corners, so it is built only after the map is loaded.
            BuildBoundingBox();
            ActiveMap.Current.OnMapUpdated += UpdateView;
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _featureLocations.OnListChanged -= OnLocationListChanged;
            _featureData.OnListChanged -= OnFeatureListChanged;
            if (!IsServer) return;
            
            // Each requester database is disposed and dropped, but the requesters stay registered.
            _featureLocations.Clear();
            // Each requester database is disposed and dropped; the requesters stay registered and
            // get new databases when the next spawn restarts their loops.
            foreach (var value in _serverFeatureDatabases.Values) value.Dispose();
            _serverFeatureDatabases.Clear();
        }
        #endregion

        #region Server

        /// <summary>
        /// Registers a layer requester to the service, once registered, the requester will be included in the server loop
        /// </summary>
        /// <param name="requester">The <see cref="IActiveLayerRequester"/> to register.</param>
        public void RegisterLayer(IActiveLayerRequester requester)
        {
            // Client calls and repeat registrations are ignored. A requester registered before
            // spawn gets its loop from RequesterUpdateLoopEntry instead.
            if (!IsServer || _requestersServerOnly.Contains(requester)) return;
            _requestersServerOnly.Add(requester);
            _serverFeatureDatabases[requester] = new RequesterFeatureDatabase(requester,_featureData,_featureLocations);
            if (IsSpawned) RequesterUpdateLoop(requester, despawnCancellationToken).Forget();
        }
        
        /// <summary>
        /// Only registered requesters with a real state change are handled. Disabling cancels any
        /// running pass and clears the database, while enabling starts a pass if a collection is
        /// cached and no cooldown is active.
        /// </summary>
        public void UpdateRequesterStatus(IActiveLayerRequester requester, bool status)
        {
            if (!IsServer) return;
            if (!_serverFeatureDatabases.ContainsKey(requester)) return;
            if (requester.Enabled == status) return;
            requester.Enabled = status;
            UpdateRenderView(requester);
        }
        #endregion

        #region Client

        public void Client_BuildFeature(UniversalMapLocatable locatable, DAF.ActiveFeature feature, _Absorber.Core.Maps.Locations.Location location)
        {
            // The blueprint is borrowed from the visualizer. It goes back when the locatable is
            // killed, or at once if the build throws, and the exception is then rethrown.
            var blueprint = visualizer.GetBlueprint(feature);
            try
            {
                MonoBehaviourSingleton<MapLocatableFactory>.Instance
                    .BuildFromNetwork(locatable, blueprint, location, feature.Properties.Name.ToString())
                    .OnKill += _ => visualizer.ReturnBlueprint(blueprint);
            }
            catch
            {
                visualizer.ReturnBlueprint(blueprint);
                throw;
            }
        }
        #endregion
        #region Server Layer Handling

        private void RequesterUpdateLoopEntry()
        {
            foreach (var requester in _requestersServerOnly)
            {
                // A database missing here was dropped by the last despawn, so it is rebuilt before
                // the loop restarts.
                if (!_serverFeatureDatabases.ContainsKey(requester))
                    _serverFeatureDatabases[requester] = new RequesterFeatureDatabase(requester,_featureData,_featureLocations);
                RequesterUpdateLoop(requester, despawnCancellationToken).Forget();
            }
        }
        

        private async UniTaskVoid RequesterUpdateLoop(IActiveLayerRequester requester, CancellationToken token)
        {
            await UniTask.Delay(100,cancellationToken: token);
            // The cast binds before the multiply, so fractional seconds are dropped: a delay of
            // 2.5 gives 2000 ms, and anything under 1 gives 0 ms. The value is read once per loop.
            var delay = (int)requester.RequestDelay * 1000;
            while (!token.IsCancellationRequested)
            {
                // While the requester is disabled, the loop parks here without requesting.
                await UniTask.WaitUntil(() => requester.Enabled,
                    cancellationToken: token);
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // This refreshes the view from the previous cached collection before the new
                // request.
                UpdateRenderView(requester);
                var collection = await requester.PerformRequest(token);

                if (collection == null)
                {
                    Logger.Warning(this,$"[GeoJson] Failed to get valid data from {requester.LayerName}");
                    // Storing an empty collection makes the next pass treat every current feature
                    // as stale and remove it.
                    _activeFeatures[requester] = new DAF.ActiveFeatureCollection();
                    UpdateRenderView(requester);
                    await UniTask.Delay(delay,cancellationToken: token);
                    continue;
                }

                if (token.IsCancellationRequested)
                {
                    return;
                }

                // A result that arrives after the requester was disabled is discarded, not cached.
                if (requester.Enabled)
                    _activeFeatures[requester] = collection;
                UpdateRenderView(requester);
                await UniTask.Delay(delay,cancellationToken: token);
                if (token.IsCancellationRequested)
                {
                    return;
                }
                // If the requester was disabled during the wait, this clears its database without
                // waiting for it to be enabled again.
                if(!requester.Enabled) UpdateRenderView(requester);    
            }
        }

        private void UpdateView()
        {
            BuildBoundingBox();
            // The pass is re-run for every requester that has a database, with the rebuilt
            // viewport.
            foreach (var kvp in _serverFeatureDatabases)
            {
                var requester = kvp.Key;
                UpdateRenderView(requester);
            }
        }
        
        private void UpdateRenderView(IActiveLayerRequester requester)
        {
            //ReSharper disable once InconsistentlySynchronizedField
            var db = _serverFeatureDatabases[requester];
            // Disabling clears the cooldown so that re-enabling can start a pass at once.
            if (!requester.Enabled)
            {
                if (_updateSources.TryGetValue(requester, out var cts))
                    if (!cts.IsCancellationRequested) cts.Cancel();
                db.Clear();
                _layerCooldowns[requester] = false;
                return;
            }
            if (_layerCooldowns.TryGetValue(requester, out var started))
                if (started) return;
            // A newer pass supersedes a running one, which stops at its next token check.
            if (_updateSources.TryGetValue(requester, out var existing))
                if (!existing.IsCancellationRequested) existing.Cancel();

            existing = CancellationTokenSource.CreateLinkedTokenSource(despawnCancellationToken);
            _updateSources[requester] = existing;
                            
            if (_activeFeatures.TryGetValue(requester, out var collection)) 
                UpdateRenderViewAsync(requester,_serverFeatureDatabases[requester],collection,existing.Token).Forget();
        }
        private async UniTaskVoid UpdateRenderViewAsync(IActiveLayerRequester requester,
            RequesterFeatureDatabase db,
            DAF.ActiveFeatureCollection collection,
            CancellationToken token)
        {
            _layerCooldowns[requester] = true;
            try
            {
                if (collection.Features == null) return;
                int added = 0, updated = 0;

                // The set starts with every id in the database. Each id seen in the collection is
                // taken out, so the ids left over afterwards are the stale ones.
                var preBatchChecker = db.GetFeatureNameSet();
                var adds = new List<DAF.ActiveFeature>();
                var sw = Stopwatch.StartNew();
                long totalTime = 0;
                int framesUsed = 0;
                int visibleCounter = 0;

                foreach (var feature in collection.Features)
                {
                    if (token.IsCancellationRequested)
                        return;
                    
                    var geometry = feature.Geometry;
                    // Only point geometry is shown; other types are skipped and, if already
                    // stored, end up removed.
                    if (geometry.Type != DAF.ActiveFeatureGeometryType.Point)
                        continue;

                    var latLon = new Microsoft.Geospatial.LatLon(
                        feature.Geometry.Coordinates.Lat,
                        feature.Geometry.Coordinates.Lon
                    );
                    
                    // Features outside the padded viewport are skipped and stay in the stale set,
                    // so panning away removes them.
                    if (!_viewPort.Intersects(latLon))
                        continue;
                    
                    // The post-increment compares the old count, so with a maximum of 100 the
                    // features counted 0 to 100 pass (101) and the 102nd breaks. The unvisited
                    // features stay stale and are removed.
                    if (visibleCounter++ > requester.MaxVisibleFeatures)
                        break;

                    // Each frame gets a budget of about 2 ms. Past that, the loop yields and adds
                    // the elapsed time to the total.
                    if (sw.ElapsedMilliseconds > 2)
                    {
                        sw.Stop();
                        totalTime += sw.ElapsedMilliseconds;
                        // Yield to next frame
                        await UniTask.NextFrame(token);
                        if (token.IsCancellationRequested)
                            return;
                        
                        framesUsed++;
                        sw.Restart();
                    }

                    preBatchChecker.Remove(feature.Properties.Id);
                    // New ids are only collected here and added after the removals, so the
                    // database shrinks before it grows.
                    if (!db.TryGetValue(feature.Properties.Id, out var databaseFeatureId))
                    {
                        adds.Add(feature);
                        added++;
                    }
                    else
                    {
                        db.Contains(databaseFeatureId);
                        // The update count rises only when UpdateGeometry returns true.
                        if (db.UpdateGeometry(databaseFeatureId,feature.Geometry))
                            updated++;
                    }
                }
                
                totalTime += sw.ElapsedMilliseconds;
                sw.Restart();

                var removed = 0;
                
                foreach (var featureNameHash in preBatchChecker)
                {
                    if (token.IsCancellationRequested)
                        return;
                    
                    // Ids the database no longer holds are skipped without counting, and the
                    // budget check runs only after a removal that succeeds.
                    if (!db.Remove(featureNameHash, out _)) continue;
                    removed++;
                    
                    if(sw.ElapsedMilliseconds <= 2) continue;
                    {
                        sw.Stop();
                        totalTime += sw.ElapsedMilliseconds;
                        // Yield to next frame
                        await UniTask.NextFrame(token);
                        if (token.IsCancellationRequested)
                            return;
                        
                        framesUsed++;
                        sw.Restart(); 
                    }
                }
                totalTime += sw.ElapsedMilliseconds;
                sw.Restart();
                foreach (var feature in adds)
                {
                    if (token.IsCancellationRequested)
                        return;

                    db.Add(feature.Properties.Id, feature);
                    if (sw.ElapsedMilliseconds <= 2) continue;
                    {
                        sw.Stop();
                        totalTime += sw.ElapsedMilliseconds;
                        // Yield to next frame
                        await UniTask.NextFrame(token);
                        if (token.IsCancellationRequested)
                            return;
                        
                        framesUsed++;
                        sw.Restart();
                    }
                }
                sw.Stop();
                totalTime += sw.ElapsedMilliseconds;
                
                if (token.IsCancellationRequested) return;
                // Passes that change nothing log nothing.
                if (updated != 0 || added != 0 || removed != 0)
                    Logger.Trace(this,$"Added {added}, Updated {updated}, and Removed {removed} Active Vector Features. Took {totalTime}ms over {framesUsed} frames on the main thread");
            }
            catch (OperationCanceledException){}
            catch (Exception e)
            {
                Logger.Error(this,$"{e}");
            }
            finally
            {
                // The cooldown starts after every pass, even a cancelled one, so at most one pass
                // can start per 500 ms after each finish.
                StartCooldown(requester).Forget();
            }
        }
        private async UniTaskVoid StartCooldown(IActiveLayerRequester requester)
        {
            // This delay takes no token, so the flag is reset even after despawn.
            await UniTask.Delay(500);
            _layerCooldowns[requester] = false;
        }
        #endregion

        /// <summary>
        /// The viewport stays unset until the map has loaded and BuildBoundingBox runs.
        /// </summary>
        private GeoBoundingBox _viewPort;

        private void BuildBoundingBox()
        {
            const float paddingPercentage = 0.25f;
            
            // The out arguments come in the order minLon, maxLon, maxLat, minLat.
            ActiveMap.Current.GetMapCorners(out var minLon, out var maxLon, out var maxLat, out var minLat);
            var heightRange = maxLat - minLat;
            var widthRange = Math.Abs(minLon - maxLon);
            
            // Each side is padded by a quarter of its span. For latitudes 10 to 20 the padding is
            // 2.5, giving 7.5 to 22.5.
            var padding = heightRange * paddingPercentage;
            minLat -= padding;
            maxLat += padding;
            
            padding = widthRange * paddingPercentage;
            minLon -= padding;
            maxLon += padding;
            
            _viewPort = new GeoBoundingBox(new Microsoft.Geospatial.LatLon(minLat, ClipLon(minLon)),
                new Microsoft.Geospatial.LatLon(maxLat, ClipLon(maxLon)));
            return;

            // The longitude is wrapped by one turn, so 185 becomes -175 and -190 becomes 170.
            double ClipLon(double lon)
            {
                if (lon > 180) lon -= 360;
                if (lon < -180) lon += 360;
                return lon;
            }
        }
    }
}
