/*
 * Vector layer service base that resolves both of its providers through ProviderExtensions: a
 * feature provider and a save provider. It exposes the feature provider through
 * IVectorLayerFeature for feature loading and for the dynamic flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Services.Definition;
using _Absorber.Core.Services.IO;
using _Absorber.Infrastructure.Services;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Services.Abstract
{
    [AbsLog]
    public abstract class VectorLayerServiceBase<T> : ProviderLayerService<T, IExternalVectorLayerProvider, ExternalVectorLayerProvider, IExternalSaveProvider, ExternalSaveProvider>, IVectorLayerFeature
        where T : ExternalVectorLayerDefinition
    {
        /// <summary>
        /// Passes the enum value together with the current Definition. A null result is logged and
        /// returned as is, which leaves LayerProvider null.
        /// </summary>
        protected override IExternalVectorLayerProvider GetProvider(ExternalVectorLayerProvider providerType)
        {
            var provider = ProviderExtensions.GetProvider(providerType, Definition);
            if (provider == null)
            {
                Logger.ZLogWarning($"Failed to get {providerType} provider for {nameof(ModelTileLayerService)}");
                return null;
            }
            return provider;
        }

        /// <summary>
        /// Mirrors GetProvider for the save provider. A null result likewise leaves
        /// SubLayerProvider null.
        /// </summary>
        protected override IExternalSaveProvider GetSubProvider(ExternalSaveProvider providerType)
        {
            var provider = ProviderExtensions.GetProvider(providerType, Definition);
            if (provider == null)
            {
                Logger.ZLogWarning($"Failed to get {providerType} provider for {nameof(ModelTileLayerService)}");
                return null;
            }
            return provider;
        }

        #region IVectorLayerFeature

        /// <summary>
        /// Unlike IsDynamic, this has no null check, so it needs LayerProvider to have been
        /// resolved during initialization.
        /// </summary>
        public UniTask<List<IExternalVectorLayerProvider.NamedFeatureCollection>> GetFeatures(CancellationToken token)
            => LayerProvider.LoadFeatureCollections(token);

        /// <summary>
        /// Reports false when no provider was resolved.
        /// </summary>
        public bool IsDynamic => LayerProvider?.IsDynamic ?? false;

        public void UpdateAutosave()
        {
        }

        #endregion IVectorLayerFeature

        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<VectorLayerServiceBase<T>>());

        /// <summary>
        /// Resets the logger for each closed generic type, so that type's logger is fetched again
        /// when play mode starts without a domain reload.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(() => ZLog.GetLogger<VectorLayerServiceBase<T>>());
        }
    }
}
