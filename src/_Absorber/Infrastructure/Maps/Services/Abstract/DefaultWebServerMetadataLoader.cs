/*
 * Reads a web server's HTML directory listing, treats each listed entry other than ".." as a
 * tileset folder, and streams one NetworkedTilesetData per entry through an async enumerable. For
 * each entry it first tries cached ModelTileMetaData from the DataStoreService. Otherwise, or if
 * converting the cached item throws, it downloads that folder's tileset.json, deserializes it into
 * a reduced schema, and derives lat/lon/height bounds and an ECEF origin in BuildFromTileset.
 * Downloads run concurrently, and a one-slot semaphore passes their results to the writer one
 * yield at a time. Successful downloads are saved back to the store without being awaited, and log
 * calls are sent to the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Utility.WebUtils;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Geospatial;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    [AbsLog]
    [UsedImplicitly]
    public class DefaultWebServerMetadataLoader
    {
        /// <summary>
        /// Created on first use of Logger and replaced by OnRuntimeInitializeOnLoadMethod if it was
        /// already created.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(()=> ZLog.GetLogger<DefaultWebServerMetadataLoader>());
        /// <summary>
        /// Becomes ssMult on every NetworkedTilesetData built here.
        /// </summary>
        const float DefaultScreenErrorMax = 16;
        /// <summary>
        /// Uses about 111320 meters per degree of latitude, so a 1000 m radius spans about 0.00898
        /// degrees.
        /// </summary>
        private const double DegreePerMeterLat = (1.0 / 111320.0);
        /// <summary>
        /// Scales the 40075000 m equatorial circumference by cos(lat) and divides by 360. At 0°
        /// this is 1/111319 degrees per meter; at 60° cos is 0.5, so it doubles to 1/55660. Near
        /// the poles cos approaches 0 and the result grows without bound.
        /// </summary>
        private static double DegreePerMeterLon(double lat)
        {
            double radLat = lat * Mathf.Deg2Rad;
            return 1.0 / (40075000 * Math.Cos(radLat) / 360);
        }

        /// <summary>
        /// The tileset root needs only its bounding volume and optional transform. When "transform"
        /// is absent the initializer's empty list stays, and BuildFromTileset reads that as no
        /// transform.
        /// </summary>
        internal class TileRootCompressed
        {
            [JsonProperty("boundingVolume", Required = Required.Always)]
            public BoundingVolume BoundingVolume = new();

            [JsonProperty("transform", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
            public List<double> Transform = new();
        }

        /// <summary>
        /// Declares only "properties" and the required "root". Json.NET's default settings ignore
        /// other members, and a missing "root" or "boundingVolume" makes deserialization throw.
        /// </summary>
        internal class TilesetSchemaCompressed
        {
            /// <summary>
            /// Has no initializer, so it stays null when the JSON has no "properties";
            /// BuildFromTileset checks for that.
            /// </summary>
            [JsonProperty("properties", Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
            public Dictionary<string, JObject> Properties { get; set; }

            [JsonProperty("root", Required = Required.Always)]
            public TileRootCompressed Root = new();

            public string ToJson() { return JsonConvert.SerializeObject(this); }
            /// <summary>
            /// GetDataFromUrl treats a null result from here as a schema that cannot be read.
            /// </summary>
            public static TilesetSchemaCompressed FromJson(string data)
            {
                using var sr = new System.IO.StringReader(data);
                using var reader = new JsonTextReader(sr);

                var serializer = new JsonSerializer();
                return serializer.Deserialize<TilesetSchemaCompressed>(reader);
            }
            
            /// <summary>
            /// Disposing the StreamReader also closes the given stream.
            /// </summary>
            public static TilesetSchemaCompressed FromStream(System.IO.Stream stream)
            {
                using var sr = new System.IO.StreamReader(stream);
                using var reader = new JsonTextReader(sr);

                var serializer = new JsonSerializer();
                return serializer.Deserialize<TilesetSchemaCompressed>(reader);
            }
        }
        
        /// <summary>
        /// Resolves bounds and origin in priority order. Latitude/Longitude/Height properties come
        /// first, then a root region, then a root sphere, and finally the volume's own ECEF. The
        /// origin comes from the root transform when present; otherwise it comes from the sphere
        /// center, the volume, or the averaged bounds.
        /// </summary>
        internal static NetworkedTilesetData BuildFromTileset(TilesetSchemaCompressed schema,
            string tilesetName)
        {
            
            LLBounds latBounds = new LLBounds();
            LLBounds lonBounds = new LLBounds();
            LLBounds altBounds = new LLBounds();
            
            const double defaultECEF = 0;
            var ecefX = defaultECEF;
            var ecefY = defaultECEF;
            var ecefZ = defaultECEF;
            var foundBounds = false;
            var foundEcef = false;


            // A 3D Tiles transform is a column-major 4x4 matrix, so entries 12–14 are its
            // translation. A list shorter than 15 throws, and GetDataFromUrl catches that.
            if (schema.Root.Transform.Count > 0)
            {
                ecefX = schema.Root.Transform[12];
                ecefY = schema.Root.Transform[13];
                ecefZ = schema.Root.Transform[14];

                foundEcef = true;
            }
            
            //OP specific, so it would get overwritten by these values
            if (schema.Properties != null 
                && schema.Properties.TryGetValue("Latitude", out var latSchema) 
                && schema.Properties.TryGetValue("Longitude", out var lonSchema) 
                && schema.Properties.TryGetValue("Height", out var heightSchema))
            {
                JObject lat = latSchema;
                JObject lon = lonSchema;
                JObject height = heightSchema;
                
                // Any missing property object, key or value falls back to 0 through ?. and ??.
                latBounds.minimum = lat?["minimum"]?.Value<double>() ?? default;
                latBounds.maximum = lat?["maximum"]?.Value<double>() ?? default;
                lonBounds.minimum = lon?["minimum"]?.Value<double>() ?? default;
                lonBounds.maximum = lon?["maximum"]?.Value<double>() ?? default;
                altBounds.minimum = height?["minimum"]?.Value<double>() ?? default;
                altBounds.maximum = height?["maximum"]?.Value<double>() ?? default;
                
              
                // Bounds count as found only when each of the three differs from its default;
                // otherwise the region and sphere checks below still run.
                if(latBounds != default && lonBounds != default  && altBounds != default)
                    foundBounds = true;
  
            }
            
            var root = schema.Root.BoundingVolume;
            // Try REGION (AABB bounds: [west, south, east, north, minAlt, maxAlt])
            // BOTH get this priority because they tell us an exact rectangle to rule out any random models floating around
            if (!foundBounds)
            {
                // Region values are radians for longitude and latitude and meters for altitude;
                // indices 0/2 are west/east, 1/3 south/north, and 4/5 min/max height.
                if (root.Region.Count > 0)
                {
                    var r = root.Region;
                    lonBounds = new LLBounds { minimum = r[0], maximum = r[2] }; // west, east
                    latBounds = new LLBounds { minimum = r[1], maximum = r[3] }; // south, north
                    altBounds = new LLBounds { minimum = r[4], maximum = r[5] }; // min, max

                    foundBounds = true;
                }
                // SPHERE boundingVolume - used to find bounds
                else if (root.Sphere.Count > 0)
                {
                    // The sphere center is used as the origin only when the transform supplied
                    // none; the bounds from the sphere always replace the current ones.
                    ParseBounds(root, ref latBounds, ref lonBounds, ref altBounds, out var ecef);
                    if (!foundEcef)
                    {
                        ecefX = ecef[0];
                        ecefY = ecef[1];
                        ecefZ = ecef[2];
                    }

                    foundBounds = true;
                    foundEcef = true;
                }
                //Get the ECEF only because there is no way of determining the bounds here
                else if (!foundEcef || root.Box.Count > 0)
                {
                    if (!foundEcef)
                    {
                        var ecef = root.ToEcef();
                        ecefX = ecef[0];
                        ecefY = ecef[1];
                        ecefZ = ecef[2];
                    }
                }
            }
            
            //these bounds are REALLY inaccurate. Location checking will have to be disabled
            if (foundEcef == false && foundBounds)
            {
                var lat = latBounds.Average() * Mathf.Rad2Deg;
                var lon = lonBounds.Average() * Mathf.Rad2Deg;
                var alt = altBounds.Average();
                
                var ecef = ConversionHelper.LlaToEcef(new LatLonAlt(lat, lon, alt));
                ecefX = ecef[0];
                ecefY = ecef[1];
                ecefZ = ecef[2];
            }

            // tilesetUrl is not set here; GetDataFromUrl assigns it after checking the result.
            var info = new NetworkedTilesetData
            {
                tilesetName = tilesetName,
                Latitude_bounds = latBounds,
                Longitude_bounds = lonBounds,
                Height_bounds = altBounds,
                TilesetEcefX = ecefX,
                TilesetEcefY = ecefY,
                TilesetEcefZ = ecefZ,
                ssMult = DefaultScreenErrorMax,
                hideTileset = true
            };
            
            return info;
        }
        /// <summary>
        /// Sphere values are [x, y, z, radius] in ECEF meters. Example: a radius of 1000 m gives
        /// latDelta = 1000/111320 ≈ 0.00898° ≈ 0.000157 rad on each side of the center. Without a
        /// sphere, ecef stays all zeros and the ref bounds are left unchanged.
        /// </summary>
        private static void ParseBounds(BoundingVolume volume, ref LLBounds latBounds, ref LLBounds lonBounds, ref LLBounds altBounds, out double[] ecef)
        {
            ecef = new double[3];
            // SPHERE boundingVolume - most common for city models
            if (volume.Sphere.Count > 0)
            {

                var s = volume.Sphere;
                ecef[0] = s[0];
                ecef[1] = s[1];
                ecef[2] = s[2];
                // Latitude and longitude results are stored in radians to match the region branch,
                // while the per-meter helpers work in degrees and are converted here.
                var latLonAlt = ConversionHelper.EcefToLatLonAlt(s[0], s[1], s[2]);
                var radiusMeters = s[3];
                var latDelta = DegreePerMeterLat * radiusMeters * Mathf.Deg2Rad;
                var lonDelta = DegreePerMeterLon(latLonAlt.LatitudeInDegrees) * radiusMeters * Mathf.Deg2Rad;
                latBounds = new LLBounds
                {
                    maximum = latLonAlt.LatitudeInRadians + latDelta,
                    minimum = latLonAlt.LatitudeInRadians - latDelta
                };
                lonBounds = new LLBounds
                {
                    maximum = latLonAlt.LongitudeInRadians + lonDelta,
                    minimum = latLonAlt.LongitudeInRadians - lonDelta
                };

                // Height bounds are the center altitude plus or minus the radius, in meters.
                altBounds = new LLBounds
                {
                    maximum = latLonAlt.AltitudeInMeters + radiusMeters,
                    minimum = latLonAlt.AltitudeInMeters - radiusMeters
                };
            }
        }
        
        /// <summary>
        /// Builds a lazy stream: nothing is fetched until it is enumerated, and enumeration ends
        /// after every download continuation has finished.
        /// </summary>
        public static IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetMetadataList(string tileUrl, TimeSpan timeoutSec, DataStoreService dataStoreService, CancellationToken externalToken)
        {
            return UniTaskAsyncEnumerable.Create<NetworkedTilesetData?>(async (writer,token)=>
            {
                //Yield main thread to ensure UnityWebRequest works
                await UniTask.SwitchToMainThread();
                
                // Linking the tokens lets either the caller's token or the enumerator's token
                // cancel the listing and every download.
                token = CancellationTokenSource.CreateLinkedTokenSource(externalToken, token).Token;
            
                var client = new DnsHttpClient();
                
                var directoryHtml = "";

                // A failed listing request ends the stream without yielding anything or logging.
                try
                {
                    directoryHtml = await client.GetAsString(tileUrl, token);
                    
                }
                catch
                {
                    return;
                }
                if (string.IsNullOrEmpty(directoryHtml))
                    return;
                
                var matches = HtmlServerDirectoryExtractor.ExtractDirectories(directoryHtml);
                
                if (matches == null)
                {
                    return;
                }
                
                var basePath = new Uri(tileUrl, UriKind.Absolute);

                if (matches.Count <= 0)
                {
                    return;
                }

                var taskList = new List<UniTask>();
                // A single permit is shared by the cached path and every download continuation, so
                // only one YieldAsync is pending at a time.
                var yieldGate = new SemaphoreSlim(1, 1);

                int downloadCount = 0;
                int cacheCount = 0;
                foreach (var tilesetName in matches)
                {
                    if (tilesetName == "..")
                        continue;

                    var uri = new Uri(tilesetName, UriKind.Relative);
                    var path = new Uri(basePath, uri);
                    
                    // The cache key is the raw directory entry name, which is the same name passed
                    // into BuildFromTileset on download.
                    if (dataStoreService is not null&& await dataStoreService.GetItem<ModelTileMetaData>(tilesetName) is {} data)
                    {
                        try
                        {
                            var urlPath = $"{path}/tileset.json";
                            // If the cached item cannot be converted, the catch below downloads
                            // the tileset instead.
                            var networkedData = data.GetNetworkedData(urlPath);
                            cacheCount++;

                         
                            await YieldSerialized(writer, yieldGate, networkedData);
                            continue;
                        }
                        catch
                        {
                           
                            try
                            {
                                // This uses the same download-and-cache continuation as the normal
                                // path below, so a bad cache entry is overwritten once the
                                // download succeeds.
                                var continuation = GetDataFromUrl(path.ToString(), tilesetName, timeoutSec, token).ContinueWith(async result =>
                                {
                                    if (result.success)
                                    {
                                        await YieldSerialized(writer, yieldGate, result.metaData);
                                        downloadCount++;
                                        //Save the downloaded data to the data store
                                        AddMetaDataToDataStore(dataStoreService, result.metaData).Forget();
                                    }

                                    return;
                                });
                                
                                taskList.Add(continuation);
                                continue;
                            }
                            catch
                            {
                                AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning(
                                    $"Could not deserialize metadata in datastore! Check for corrupt data"));
                                continue;
                            }
                        }
                    }
                    
                    // GetDataFromUrl logs its own failures and returns success false; in that case
                    // nothing is yielded or stored.
                    var tuple = GetDataFromUrl(path.ToString(), tilesetName, timeoutSec, token).ContinueWith(async result =>
                    {
                        if (result.success)
                        {
                            await YieldSerialized(writer, yieldGate, result.metaData);
                            downloadCount++;
                            //Save the downloaded data to the data store
                            AddMetaDataToDataStore(dataStoreService, result.metaData).Forget();
                        }

                        return;
                    });
                    
                    taskList.Add(tuple);
                }

              
                // Cached entries were already yielded inline; this waits for every download before
                // logging the summary. The total counts matches.Count, which includes any ".."
                // entry.
                await UniTask.WhenAll(taskList);
                AsyncUtils.RunOnMainThread(() => Logger.ZLogInformation(
                    $"Loaded {downloadCount + cacheCount} ({downloadCount} new) tiles out of {matches.Count} from remote server!"));
                await UniTask.SwitchToThreadPool();
            });
        }

        /// <summary>
        /// The writer takes one pending yield at a time, so concurrent downloads queue here.
        /// </summary>
        private static async UniTask YieldSerialized(IAsyncWriter<NetworkedTilesetData?> writer, SemaphoreSlim gate, NetworkedTilesetData? item)
        {
            // The release is in finally, so a yield that throws or is cancelled does not block the
            // waiting continuations.
            await gate.WaitAsync();
            try
            {
                await writer.YieldAsync(item);
            }
            finally
            {
                gate.Release();
            }
        }

        /// <summary>
        /// Without a store this does nothing. Callers use Forget, so a failed save never reaches
        /// the enumeration.
        /// </summary>
        private static async UniTaskVoid AddMetaDataToDataStore(DataStoreService service, NetworkedTilesetData data)
        {
            if (service != null)
                await service.AddItem<ModelTileMetaData>(data.GetDataStoreItem());
        }
        
        /// <summary>
        /// Every failure path returns (default, false) with a warning, and the finally block logs
        /// the elapsed time on every path.
        /// </summary>
        private static async UniTask<(NetworkedTilesetData metaData, bool success)> GetDataFromUrl(string basePath,
            string fileName, TimeSpan timeout, CancellationToken token)
        {
            
            // basePath has no trailing slash, so the file name is joined with "/".
            var tilesetUrl = $"{basePath}/tileset.json";
            var watch = System.Diagnostics.Stopwatch.StartNew();

            try
            {
                var client = new DnsHttpClient();
                var metadataFile = await client.GetAsString(tilesetUrl, token);

                var schema = TilesetSchemaCompressed.FromJson(metadataFile);
                
                if (schema == null)
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning(
                        $"{fileName} could not deserialize into a schema and cant be loaded!"));
                    return (default, false);
                }

                var tileInfo = BuildFromTileset(schema,fileName);

                // BuildFromTileset can return a result whose LatLonAlt equals its default; such a
                // tileset is rejected here.
                if (tileInfo.LatLonAlt == default)
                {
                    AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning(
                        $"Tileset {fileName} has an incomplete metadata file! It cannot be loaded!"));
                    return (default, false);
                }

                // Set only after the checks, so rejected results never carry a URL.
                tileInfo.tilesetUrl = tilesetUrl;
                //Load the bounds from the network
                return (tileInfo, true);
            }
            catch (Exception e)
            {
                AsyncUtils.RunOnMainThread(() => Logger.ZLogWarning($"Failed to load {basePath}: {e}"));
                return (default, false);
            }
            finally
            {
                watch.Stop();
                AsyncUtils.RunOnMainThread(() => Logger.ZLogDebug($"{basePath} took {watch.ElapsedMilliseconds} to finish!"));
            }
        }


        /// <summary>
        /// Each access goes through the current Lazy, so a logger replaced at startup is picked up
        /// here.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Unity runs this at subsystem registration. Replacing an already created Lazy makes the
        /// next Logger access fetch a new logger instead of reusing one from an earlier run.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if(_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(()=> ZLog.GetLogger<DefaultWebServerMetadataLoader>());
            }
        }
    }
}
