/*
 * Supplies model tileset metadata for a layer by expanding the layer's URI template and API key
 * into one endpoint at construction. Each request passes that endpoint, a fixed timeout and a
 * lazily found data store to the metadata loader, which produces the sequence. If setup throws,
 * listeners are told the service is idle and the caller gets an empty sequence.
 */
using System;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.ModelTiles;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Utility.Extensions;
using _Absorber.Core.Utility.UriTemplate;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services.DataStore;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using Cysharp.Threading.Tasks.Linq;
using Microsoft.Extensions.Logging;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Model.Providers;

[AbsLog]
public class DefaultWebServerModelTileProvider : IModelTileProvider, _Absorber.Core.Services.Definition.IServiceProvider
{
    /// <summary>
    /// Five-second limit passed to the metadata loader on every request; it is shared by all
    /// instances.
    /// </summary>
    private static readonly TimeSpan TimeOutSpan = TimeSpan.FromSeconds(5);
    private readonly ModelTileLayerDefinition _definition;
    private readonly string _endPoint;
    /// <summary>
    /// Resolved on the first request rather than in the constructor, then kept. It stays null if no
    /// DataStoreService is registered, so the lookup is repeated on the next request.
    /// </summary>
    private DataStoreService _dataStore;

    public DefaultWebServerModelTileProvider(ModelTileLayerDefinition definition)
    {
        var formatter = new DefaultUrlTemplateFormatter(definition.UriTemplate, definition.ApiKey);
        _definition = definition;
        _endPoint = formatter.Format();
    }

    public event Action<ServiceState> StateChanged;

    public IUniTaskAsyncEnumerable<NetworkedTilesetData?> GetModelTileCacheAsync(CancellationToken token)
    {
        try
        {
            if (_dataStore == null)
                _dataStore =
                    ServiceLocator.GetByType<DataStoreDefinition>().FirstOrDefault() as
                        DataStoreService;
            return DefaultWebServerMetadataLoader.GetMetadataList(
                _endPoint,
                TimeOutSpan,
                _dataStore,
                token);
        }
        catch
        {
            // Only exceptions thrown while resolving the data store or creating the sequence land
            // here; the caller then gets an empty sequence instead of an exception.
            StateChanged?.Invoke(ServiceState.Idle);
            return UniTaskAsyncEnumerable.Empty<NetworkedTilesetData?>();
        }
    }

    #region Logger

    private static ILogger Logger => _loggerLazy.Value;
    private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DefaultWebServerModelTileProvider>);

    /// <summary>
    /// Resets a logger created earlier at subsystem registration, so a play session started without
    /// a domain reload gets a fresh logger instead of one from the previous session.
    /// </summary>
    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        if (_loggerLazy.IsValueCreated)
            _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<DefaultWebServerModelTileProvider>);
    }

    #endregion
}
