/*
 * Defines identifier types for toolbox entries and blueprints, plus a static cache that loads
 * toolbox entries from Addressables by GUID. GetToolBoxEntry returns a cached entry when one
 * exists. Otherwise it loads the entry, records it in BlueprintToolboxMap under its blueprint's
 * identifier so it can be found from a blueprint, and caches it. No method here removes entries
 * from either static map.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using _Absorber.Core.Extensions.AddressablesUtility;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox {

    [Serializable]
    public readonly record struct ToolBoxEntryIdentifier(Guid guid) {
        public override string ToString() {
            // Format N gives 32 hex digits with no hyphens, the same text form BlueprintIdentifier
            // uses.
            return guid.ToString("N");
        }
    }

    [Serializable]
    public readonly record struct BlueprintIdentifier(Guid guid) {
        public override string ToString() {
            return guid.ToString("N");
        }

        public static implicit operator BlueprintIdentifier(Guid guid) {
            return new BlueprintIdentifier(guid);
        }
    }
}

namespace _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxProvider {
    
    [AbsLog("")]
    public static class ToolBoxEntryProvider {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger(nameof(ToolBoxEntryProvider)));
        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() {
            if (_loggerLazy.IsValueCreated) {
                _loggerLazy = new(() => ZLog.GetLogger(nameof(ToolBoxEntryProvider)));
            }
        }
        private static readonly Dictionary<ToolBoxEntryIdentifier, ToolBoxEntrySO> ActiveEntries = new();
        public static readonly Dictionary<BlueprintIdentifier, ToolBoxEntrySO> BlueprintToolboxMap = new();
        
        public static async UniTask<ToolBoxEntrySO> GetToolBoxEntry(ToolBoxEntryIdentifier identifier) {
            if(identifier.guid == Guid.Empty) {
                Logger.ZLogWarning($"Requested an empty guid blueprint");
                return null;
            }

            if (ActiveEntries.TryGetValue(identifier, out var entry)) {
                return entry;
            }
            var entrySo = await AddressablesExtensions.LoadAssetAsync<ToolBoxEntrySO>(identifier.guid);
            // A failed load is not cached, so the next call for this identifier tries to load
            // again.
            if (!entrySo) {
                Logger.ZLogWarning($"Failed to load toolbox entry: {identifier}");
                return null;
            }
            // Dictionary.Add throws when the blueprint identifier is already mapped, and a missing
            // blueprint also throws. Either way the error is only logged, and the entry is still
            // cached below.
            try {
                BlueprintToolboxMap.Add(entrySo.GetBlueprint().BlueprintIdentifier, entrySo);
            }
            catch (Exception e) {
                Logger.ZLogWarning($"Failed to load toolbox blueprint: {identifier}: {e}");
            }

            return ActiveEntries[identifier] = entrySo;

        }
    }
}
