/*
 * Editor-created asset that maps each attribution icon kind to a sprite, with a per-class logger
 * that is reset at each runtime start.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Maps.Tiles.Texture;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using ZLinq;
using ZLogger;

namespace _Absorber.AppUI.Builder.Elements.Attribution
{
    [CreateAssetMenu(fileName = "AttributionLookup", menuName = "Attribution/IconUIToolkit")]
    [AbsLog("")]
    public partial class AttributionIconLookup : SerializedScriptableObject
    {
        [OdinSerialize] private Dictionary<AttributionIcon, Sprite> _lookup;
        
        /// <summary>
        /// Returns null when the map is unassigned or has no entry for the key.
        /// </summary>
        public Sprite GetIcon(AttributionIcon type) => _lookup?.GetValueOrDefault(type);

#region LOGGER
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<AttributionIconLookup>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Drops a logger created by an earlier run so the next use fetches a fresh one; a Lazy
            // that was never used is left alone.
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<AttributionIconLookup>());
        }
#endregion
    }
}
