/*
 * Texture layer catalog service built on ServiceCatalog, which supplies the catalog behaviour.
 * This class only decides how the catalog provider is created, by asking the definition's Provider
 * to build one for that definition.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services.Abstract;
using _Absorber.Infrastructure.Services;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;

namespace _Absorber.Infrastructure.Maps.Services
{
    [UsedImplicitly]
    [AbsLog]
    public class TextureLayerCatalogService : ServiceCatalog<TextureLayerCatalogDefinition, TextureLayerDefinition, TextureProvider>
    {
        #region Logger
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(ZLog.GetLogger<TextureLayerCatalogService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<TextureLayerCatalogService>);
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion
        
        protected override void LoadProvider(TextureLayerCatalogDefinition definition)
        {
            // CatalogProvider is replaced on every load, so the provider matches the definition
            // last passed in.
            CatalogProvider = definition.Provider.GetProvider(definition);
        }

        /// <summary>
        /// As a field-like override, this event keeps subscribed handlers in this class's own
        /// delegate rather than in the base declaration.
        /// </summary>
        public override event System.Action<ServiceDefinition, ServiceState> StateChanged;
    }
}
