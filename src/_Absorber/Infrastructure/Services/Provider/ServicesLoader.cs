/*
 * Once the network manager is initialized and spawned, reads service definitions from a JSON array
 * at DataPath.ServicesPath and also builds three default definitions. For each definition it
 * creates a service from the matching template's type, initializes it and registers it with
 * ServiceLocator. Creation runs concurrently, and a per-type counter under a lock gives services
 * of the same type rising priorities. A static flag is set at the end, and AwaitServicesLoaded
 * polls it. Bad JSON, disallowed types, missing templates and failed initialization are logged and
 * skipped, so one bad entry does not stop the others.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.HttpClient.DnsClient;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Settings.Raw;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using ZLogger;
using PlayerLoopTiming = Cysharp.Threading.Tasks.PlayerLoopTiming;

namespace _Absorber.Infrastructure.Services.Provider
{
    [AbsLog]
    public class ServicesLoader : MonoBehaviour
    {
        [SerializeField] private ServiceTemplates serviceTemplates;

        /// <summary>
        /// Holds, per service type, the last priority handed out.
        /// </summary>
        private readonly ConcurrentDictionary<ServiceProvider.ServiceType, int> _servicesPriority = new();
        private readonly object _priorityLock = new();

        /// <summary>
        /// Static, so it is shared by all loaders and AwaitServicesLoaded can be called without an
        /// instance.
        /// </summary>
        private static bool _loadedServices;

        private void Awake()
        {
            AwakeAsync().Forget();
        }

        private async UniTaskVoid AwakeAsync()
        {
            // Checks every frame until the network singleton is initialized and spawned; only then
            // are any services read.
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<AbsorberNetworkManager>.Initialized && AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.IsSpawned);

            LoadServices(DataPath.ServicesPath).Forget();
        }

        public static async UniTask AwaitServicesLoaded(CancellationToken token = default)
        {
            await UniTask.WaitUntil(() => _loadedServices, PlayerLoopTiming.Update, token);
        }

        private async UniTask LoadServices(params string[] uris)
        {
            // All path loads are started before the defaults are awaited, so they run alongside
            // the default services rather than after them.
            UniTask[] tasks = new UniTask[uris.Length];
            for (int i = 0; i < uris.Length; i++)
                tasks[i] = LoadService(uris[i], destroyCancellationToken);

            await BuildDefaultServices().AttachExternalCancellation(destroyCancellationToken);
            await UniTask.WhenAll(tasks).AttachExternalCancellation(destroyCancellationToken);

            Logger.Information(this, "[Services] All Services loaded!");
            // Set only after both awaits complete. A cancellation from the destroy token throws
            // before this line and leaves the flag unset.
            _loadedServices = true;
        }
        
        private async UniTask LoadService(string servicesPath, CancellationToken token)
        {
            await UniTask.WhenAll((await ReadServices(servicesPath)).Select(CreateAndRegisterService)).AttachExternalCancellation(token);
        }

        private async UniTask CreateAndRegisterService(ServiceDefinition definition)
        {
            try
            {
                // The template is chosen by the definition's class name, and its object is used
                // only to learn which concrete type to instantiate.
                IService template = serviceTemplates.GetTemplate(definition);
                if (template is null)
                {
                    Logger.Warning(this, $"[Services] Failed to find a valid Service Template for {definition.Type}");
                    return;
                }

                // Needs a parameterless constructor on the template's type; if there is none,
                // CreateInstance throws and the catch below logs it.
                if (Activator.CreateInstance(template.GetType()) is not IService service)
                {
                    Logger.Warning(this, "[Services] Failed to create a service out of " + definition.ServiceName);
                    return;
                }

                // Services are created concurrently, so the lookup and increment for one type stay
                // under one lock. For example, three definitions of the same type get priorities
                // 0, 1 and 2 in the order they reach this block.
                lock (_priorityLock)
                {
                    if (_servicesPriority.TryGetValue(definition.Type, out int priority))
                        _servicesPriority[definition.Type] = ++priority;
                    else
                        _servicesPriority[definition.Type] = 0;
                    service.Priority = priority;
                    
                    Logger.ZLogDebug($"loaded {definition} with priority {priority}");
                }

                // A service is registered only after its initialization completes; if
                // initialization throws, the service is logged and never registered.
                await service.InitializeService(definition, destroyCancellationToken);

                ServiceLocator.Register(definition, service);
            }
            catch (Exception e)
            {
                Logger.Warning(this, $"Failed to register service: {definition}: {e}");
            }
        }

        /// <summary>
        /// The defaults are a data store on the Net provider plus texture and elevation layers on
        /// the None provider, with the elevation layer at resolution 4. They use the same template
        /// lookup, so each needs a template entry before it can register.
        /// </summary>
        private UniTask BuildDefaultServices()
        {
            DataStoreDefinition dbDefinition = new()
            {
                ServiceName = "Default Db",
                Provider = Core.Maps.Tiles.Texture.DataStoreProvider.Net,

            };
            ElevationLayerDefinition elevationDefinition = new()
            {
                ServiceName = "None",
                Provider = Core.Maps.Tiles.Elevation.ElevationProvider.None,
                Resolution = 4
            };
            TextureLayerDefinition textureDefinition = new()
            {
                ServiceName = "None",
                Provider = Core.Maps.Tiles.Texture.TextureProvider.None
            };

            return UniTask.WhenAll(
                CreateAndRegisterService(dbDefinition),
                CreateAndRegisterService(textureDefinition),
                CreateAndRegisterService(elevationDefinition)
            );
        }

        private async UniTask<IEnumerable<ServiceDefinition>> ReadServices(string fileLocation)
        {
            // A string that is not an absolute URI is resolved relative to
            // DataPath.FileServerPathUri.
            if (!Uri.TryCreate(fileLocation, UriKind.Absolute, out Uri path))
                path = new Uri(DataPath.FileServerPathUri, fileLocation);
            
            Logger.Information(this, $"[Services] Loading services from {path}");

            if (path.AbsolutePath == string.Empty)
            {
                Logger.Warning(this, $"[Services] Created URI from {path} was empty");
                return Enumerable.Empty<ServiceDefinition>();
            }

            return (await ParseContent(path)).ToList();
        }

        private async UniTask<IEnumerable<ServiceDefinition>> ParseContent(Uri path)
        {
            string serviceContent = await ReadContent(path);

            List<ServiceDefinition> services = new();
            IEnumerable<string> jsonArray = SplitJsonArray(serviceContent);
            // TypeNameHandling.Auto lets a "$type" property choose the concrete ServiceDefinition
            // subclass. HasOnlyDefinitionTypes runs first and limits those names to non-generic
            // types in ServiceDefinition's own assembly.
            JsonSerializerSettings settings = new() { TypeNameHandling = TypeNameHandling.Auto };
            foreach (var json in jsonArray)
            {
                try
                {
                    if (!HasOnlyDefinitionTypes(json))
                    {
                        Logger.Error(this, "[Services] Provided json for Services names a type outside the service definitions");
                        continue;
                    }

                    // Each object is deserialized on its own, so a malformed entry is logged in
                    // the catch while the rest still load. A null result is skipped without a log.
                    ServiceDefinition serviceDefinition = JsonConvert.DeserializeObject<ServiceDefinition>(json, settings);
                    if (serviceDefinition is null)
                        continue;

                    Logger.Information(this, "[Services] Adding Service: " + serviceDefinition.ServiceName);
                    services.Add(serviceDefinition);
                }
                catch (Exception e)
                {
                    Logger.Error(this, $"[Services] Provided json for Services is invalid {e}");
                }
            }

            return services;
        }

        private static bool HasOnlyDefinitionTypes(string json)
        {
            // A root that is neither an object nor an array has no properties to check, so it
            // passes. Invalid JSON throws here and is caught in ParseContent.
            if (JToken.Parse(json) is not JContainer root)
                return true;

            // Every "$type" at any depth is checked. A non-string value, a name that does not
            // resolve, a generic type or a type from another assembly rejects the whole entry.
            foreach (JProperty property in root.DescendantsAndSelf().OfType<JProperty>())
            {
                if (property.Name != "$type")
                    continue;

                Type type = property.Value.Type == JTokenType.String ? Type.GetType((string)property.Value, false) : null;
                if (type is null || type.IsGenericType || type.Assembly != typeof(ServiceDefinition).Assembly)
                    return false;
            }

            return true;
        }

        private async UniTask<string> ReadContent(Uri path)
        {
            try
            {
                // HTTP and HTTPS are fetched with DnsHttpClient. A non-success status throws in
                // EnsureSuccessStatusCode and becomes an empty string through the catch.
                if (path.Scheme == Uri.UriSchemeHttp || path.Scheme == Uri.UriSchemeHttps)
                {
                    using DnsHttpClient client = new();
                    HttpResponseMessage response = await client.GetAsync(path);

                    if (response is null)
                        return string.Empty;

                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }

                // A file URI is read only if the file exists. Any other scheme, or a missing file,
                // returns an empty string, which SplitJsonArray turns into no entries.
                if (path.Scheme == Uri.UriSchemeFile && System.IO.File.Exists(path.LocalPath))
                    return await System.IO.File.ReadAllTextAsync(path.LocalPath);
            }
            catch (Exception e)
            {
                Logger.Error(this, $"[Services] Failed to read services from {path}: {e}");
                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Splits a top-level JSON array into its object texts by counting brackets and braces,
        /// without parsing. For [{"a":{"b":1}},{"c":2}], the first '{' sets startIndex and the
        /// inner pair raises and lowers the depth without adding anything. The '}' that brings the
        /// depth back to 0 adds {"a":{"b":1}}, the second object is added the same way, and the
        /// final ']' ends the scan.
        /// </summary>
        private static IEnumerable<string> SplitJsonArray(string jsonArray)
        {
            var result = new List<string>();
            int objectDepth = 0;
            int arrayDepth = 0;
            int startIndex = 0;

            for (int i = 0; i < jsonArray.Length; i++)
            {
                char currentChar = jsonArray[i];

                if (currentChar == '[')
                {
                    if (arrayDepth == 0)
                        startIndex = i + 1;
                    arrayDepth++;
                }
                else if (currentChar == ']')
                {
                    arrayDepth--;
                    // Scanning stops at the ']' that closes the outer array while no object is
                    // open, so any text after it is ignored.
                    if (arrayDepth == 0 && objectDepth == 0)
                        break;
                }
                else if (currentChar == '{')
                {
                    if (objectDepth == 0)
                        startIndex = i;
                    objectDepth++;
                }
                else if (currentChar == '}')
                {
                    objectDepth--;
                    if (objectDepth != 0)
                        continue;
                    result.Add(jsonArray.Substring(startIndex, i - startIndex + 1));
                }
            }

            return result.ToArray();
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<ServicesLoader>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // If the logger has somehow managed to get a setup before the Start Up app, recreate it
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<ServicesLoader>);
        }

        #endregion
    }
}
