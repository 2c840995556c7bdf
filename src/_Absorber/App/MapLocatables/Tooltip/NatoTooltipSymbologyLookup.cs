/*
 * A serialized asset maps parts of a symbol code to sprites through two dictionaries. Frames are
 * keyed by identity context, identity, symbol set and civilian flag, and main icons by symbol set
 * plus three entity bytes. GetFrame and GetMainIcon build a key struct from a
 * SymbolIdentificationCode and return the stored sprite, or null when the key is absent. Lookups
 * work because each key struct's Equals and GetHashCode compare field values, so a freshly built
 * key matches a stored one. The tables come from serialization or from LoadFrameData and
 * LoadMainIconData, and a static Instance tracks the first asset to wake.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Logging.Utility;
using _Absorber.Core.Services.NatoSymbology;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.App.MapLocatables.Tooltip
{
    /// <summary>
    /// Asset mapping symbol code parts to frame and main icon sprites.
    /// </summary>
    [AbsLog(AbsLogProfileKeys.MarkerTooltips)]
    [CreateAssetMenu(fileName = "newNatoTooltipSymbologyLookup", menuName = "NatoTooltipSymbologyLookup")]
    public class NatoTooltipSymbologyLookup : SerializedScriptableObject
    {
        /// <summary>
        /// Written only by Awake and OnDestroy below, so it stays null until some instance wakes.
        /// </summary>
        public static NatoTooltipSymbologyLookup Instance { get; private set; }

        /// <summary>
        /// Frame key: two codes differing only outside these four fields share a frame sprite.
        /// </summary>
        [Serializable]
        public struct FrameBuildData : IEquatable<FrameBuildData>
        {
            [OdinSerialize]
            public SymbolStandardIdentityContext identityContext;

            [OdinSerialize]
            public SymbolStandardIdentity identity;

            [OdinSerialize]
            public SymbolSet symbolSetIdentifier;

            [OdinSerialize]
            public bool isCivilian;

            public bool Equals(FrameBuildData other)
            {
                // All four fields must match, so two codes with the same identity but a different
                // civilian flag resolve to different frames.
                return identityContext == other.identityContext &&
                       identity == other.identity &&
                       symbolSetIdentifier == other.symbolSetIdentifier &&
                       isCivilian == other.isCivilian;
            }

            public override bool Equals(object? obj)
            {
                return obj is FrameBuildData other && Equals(other);
            }

            public override int GetHashCode()
            {
                // The enums are cast to int so the hash covers exactly the fields Equals compares;
                // equal keys therefore hash equally, as Dictionary lookups require.
                return HashCode.Combine((int)identityContext, (int)identity, (int)symbolSetIdentifier, isCivilian);
            }
        }
        
        /// <summary>
        /// Icon key: symbol set plus entity, type and subtype bytes.
        /// </summary>
        [Serializable]
        public struct MainIconData : IEquatable<MainIconData>
        {
            [OdinSerialize]
            public SymbolSet symbolSetIdentifier;

            [OdinSerialize]
            public byte entityIdentifier;

            [OdinSerialize]
            public byte entityTypeIdentifier;

            [OdinSerialize]
            public byte entitySubTypeIdentifier;

            public bool Equals(MainIconData other)
            {
                return symbolSetIdentifier == other.symbolSetIdentifier &&
                       entityIdentifier == other.entityIdentifier &&
                       entityTypeIdentifier == other.entityTypeIdentifier &&
                       entitySubTypeIdentifier == other.entitySubTypeIdentifier;
            }

            public override bool Equals(object? obj)
            {
                return obj is MainIconData other && Equals(other);
            }

            public override int GetHashCode()
            {
                // Hashes the same four fields that Equals compares, keeping equal icon keys in the
                // same bucket.
                return HashCode.Combine((int)symbolSetIdentifier, entityIdentifier, entityTypeIdentifier, entitySubTypeIdentifier);
            }
        }
        
        /// <summary>
        /// Starts as an empty dictionary, so before any data is loaded each lookup misses and
        /// returns null rather than throwing.
        /// </summary>
        [OdinSerialize]
        private Dictionary<FrameBuildData, Sprite> _frameLookup = new();
        [OdinSerialize]
        private Dictionary<MainIconData, Sprite> _mainIconLookup = new();


        /// <summary>
        /// First instance to wake becomes Instance; later ones leave it unchanged.
        /// </summary>
        public void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
        }

        public void OnDestroy()
        {
            // Only the registered instance clears Instance, so destroying another copy does not
            // unset it.
            if (Instance == this)
            {
                Instance = null;
            }
        }
        
        public Sprite GetFrame(SymbolIdentificationCode code)
        {
            var symbolSet = code.GetSymbolSet();
            // Taken from the code itself; a Civil symbol set below forces it to true even when the
            // code's own flag is false.
            var isCivilian = code.isCivilian;
            // Civil symbols reuse the Installations frames with the civilian flag set, so the
            // table needs no separate Civil frame entries.
            if (symbolSet == SymbolSet.Civil)
            {
                symbolSet = SymbolSet.Installations;
                isCivilian = true;
            }
            
            // A new key is built on every call, and the match depends on FrameBuildData value
            // equality rather than on reference identity.
            var frameBuildData = new FrameBuildData
            {
                identity = code.GetStandardIdentity(),
                identityContext = code.GetStandardIdentityContext(),
                symbolSetIdentifier = symbolSet,
                isCivilian = isCivilian
            };
    
            if(!_frameLookup.TryGetValue(frameBuildData, out var sprite))
            {
                // Null when no frame matches; callers supply a fallback.
                return null;
            }
            return sprite;
        }

        public Sprite GetMainIcon(SymbolIdentificationCode code)
        {
            // Unlike GetFrame, the symbol set is not remapped here, so Civil codes need icon
            // entries stored under Civil itself.
            var mainIconData = new MainIconData
            {
                symbolSetIdentifier = code.GetSymbolSet(),
                entityIdentifier = code.GetSymbolEntity(),
                entityTypeIdentifier = code.GetSymbolEntityType(),
                entitySubTypeIdentifier = code.GetSymbolEntitySubType()
            };

            if (!_mainIconLookup.TryGetValue(mainIconData, out var sprite))
            {
                // The factory passes this null straight to SetIconSprite, which leaves the tooltip
                // with no icon.
                return null;
            }
            return sprite;
        }

        /// <summary>
        /// Replaces the table with the given dictionary rather than merging into it.
        /// </summary>
        public void LoadFrameData(Dictionary<FrameBuildData, Sprite> frameData)
        {
            _frameLookup = frameData;
        }

        public void LoadMainIconData(Dictionary<MainIconData, Sprite> mainIconData)
        {
            // Like LoadFrameData, this keeps the caller's dictionary object, so later edits the
            // caller makes to it change what lookups return.
            _mainIconLookup = mainIconData;
        }

        #region Logger

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Swaps out a logger created in an earlier play session, so this run does not reuse
            // stale static state.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<NatoTooltipSymbologyLookup>());
            }
        }

        /// <summary>
        /// The logger is built lazily on the first read of Logger rather than when the type loads.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<NatoTooltipSymbologyLookup>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
