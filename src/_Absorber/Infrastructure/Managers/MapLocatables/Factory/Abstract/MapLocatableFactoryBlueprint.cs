using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Core.Utility.Enum;
using Location = _Absorber.Core.Utility.Enum.Location;
using PositionStrategy = _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    /// <summary>
    ///     The MapLocatableFactoryBlueprint class serves as a blueprint for creating map locatables.
    ///     It defines the common properties and behaviors that all map locatables should have.
    /// </summary>
    [AbsLog("")]
    [CreateAssetMenu(menuName = "ScriptableObjects/Factory/MapLocatableBlueprint",
        fileName = "MapLocatableFactoryBlueprint", order = 1)]
    public class MapLocatableFactoryBlueprint : SerializedScriptableObject
    {
        #region Properties

        /// <summary>
        ///     The Skeleton object that represents the standard loaded within the unit.
        ///     This controls things like where network prefabs are loaded and instantiated.
        /// </summary>
        [FormerlySerializedAs("SkeletonPrefab")]
        public GameObject skeletonPrefab;

        /// <summary>
        ///     Used in Nato Symbology as the SIC code for the standard.
        /// </summary>
        [OdinSerialize] public SymbolIdentificationCode symbolIdentificationCode;

        /// <summary>
        ///     The Blueprint Guid that belongs to this blueprint.
        /// </summary>
        [OdinSerialize]
        public Guid BlueprintAddress
        {
            get
            {
                // An empty Guid means no address was ever stored for this asset. That case is
                // logged below, but the empty value is still returned.
                if (_blueprintAddress != Guid.Empty)
                {
                    return _blueprintAddress;
                }

                // Passing this asset as the context lets the editor select it when the log entry
                // is clicked.
                Debug.LogError(
                    $"Blueprint {this}: {BlueprintName} generated a GUID at runtime. This is bad.",
                    this);
                return _blueprintAddress;
            }

            set { }
        }

        /// <summary>
        /// The serialized backing store for BlueprintAddress. It is hidden so the identifier is not
        /// edited by hand in the inspector.
        /// </summary>
        [OdinSerialize] [HideInInspector] private Guid _blueprintAddress;

        /// <summary>
        ///     Sets the model data this blueprint refers to.
        /// </summary>
        public void SetModelData(AbsorberModelDataSO data)
        {
            // Only the reference is replaced. ModelData keeps any value it already cached.
            modelReference = data;
        }

        /// <summary>
        ///     Sets what options a unit will show when interacted with.
        /// </summary>
        public void SetContextOptionsGroup(ContextOptionGroup data)
        {
            // Replaces the whole group. There is no merging with options that were already
            // assigned.
            _mapLocatableContextOptions = data;
        }

        /// <summary>
        /// Exposed read-only through MapLocatableContextOptions.
        /// </summary>
        [SerializeField] private ContextOptionGroup _mapLocatableContextOptions;

        /// <summary>
        ///     Model Blueprint that handles more static data and is the Data Source for all Blueprints.
        /// </summary>
        public ModelData ModelData => _modelData ??= modelReference ? modelReference.GetData() : default;

        /// <summary>
        ///     Ensure that units store a reference to the metadata instead of duplicating info to reduce runtime memory.
        /// </summary>
        [FormerlySerializedAs("ModelReference")] [SerializeField] private AbsorberModelDataSO modelReference;

        /// <summary>
        /// Nullable, so that null means "not loaded yet" for the ??= in ModelData. Once a value is
        /// cached, later changes to modelReference through SetModelData do not refresh it.
        /// </summary>
        private ModelData? _modelData;
        #region Flags

        /// <summary>
        ///     Allows the unit to contain other units inside of it.
        ///     Used when you want a child unit to come in and attached to the current unit.
        /// </summary>
        [FormerlySerializedAs("CanContainMultiple")]
        public bool canContainMultiple;

        /// <summary>
        ///     Enables a unit to spawn clones of itself
        /// </summary>
        [Tooltip("Enables a unit to spawn clones of itself")] [FormerlySerializedAs("AllowMultipleUnits")]
        public bool allowMultipleUnits;

        /// <summary>
        ///     Enables the UnitController capabilities to allow the user to move the unit around.
        /// </summary>
        [FormerlySerializedAs("CanBeManipulated")]
        public bool canBeManipulated;

        /// <summary>
        ///     Forces all units to use bounding box visualization regardless of all other settings.
        /// </summary>
        public bool forceBoundingBox;

        /// <summary>
        ///     Allows the unit to be rotated
        /// </summary>
        public bool allowRotation;

        /// <summary>
        ///     Disables the unit from being able to move in anyway.
        /// </summary>
        [FormerlySerializedAs("NoObjectManip")]
        public bool noObjectManip;

        /// <summary>
        ///     Disables the chasing navigation system from being applied to this unit.
        /// </summary>
        [FormerlySerializedAs("DisableChasing")]
        public bool disableChasing;

        #endregion Flags

        /// <summary>
        ///     All components that exist on this unit.
        ///     This updates the editor view and gets called before the unit is started.
        /// </summary>
        [FormerlySerializedAs("Components")] public List<MapLocatableComponent> components;
        #endregion Properties

        #region Private Fields

        #region Context Menus/Buttons

        /// <summary>
        ///     If enabled the unit will use the default context options given. These are globally set and assigned
        ///     to the unit and allow for global changes of core functionality.
        /// </summary>
        [SerializeField] private bool _useDefaultContextOptions = true;

        /// <summary>
        ///     Specific Buttons or options that this unit type has access to use.
        ///     The options are these:
        ///     Rename
        ///     Details
        ///     Annotations
        ///     MoveToTarget
        ///     FormGroup
        ///     Hone
        ///     ChangeColor
        ///     View
        ///     RemoveReference
        ///     ReturnToModel
        ///     ExportKml
        ///     Delete
        /// </summary>
        [OdinSerialize] private List<IContextMenuOption> _additionalContextOptions = new();
        #endregion Context Menus/Buttons

        /// <summary>
        ///     Names should be set by this blueprint on a per-language basis (English versus Hebrew).
        /// </summary>
        [FormerlySerializedAs("_blueprintName")] [SerializeField]
        private string blueprintHebrewName = string.Empty;

        /// <summary>
        ///     English version of the blueprint name.
        /// </summary>
        [SerializeField] private string blueprintEnglishName = string.Empty;

        /// <summary>
        ///     BlueprintIdentifier used to identify this blueprint within the BlueprintRegistry.
        /// </summary>
        private BlueprintIdentifier? _blueprintIdentifier;

        /// <summary>
        ///     If this unit "lives" on the network then this flag is set.
        ///     Used in determining if object is a shared/networked unit with a lively state that is shared across all players.
        /// </summary>
        private bool _isNetworkBlueprint;

        /// <summary>
        ///     Flag that indicates if the network blueprint status has been loaded (computed at runtime and then cached for future)
        /// </summary>
        private bool _networkBlueprintStatusLoaded;
        #region Configurations

        /// <summary>
        ///     When turned on this blueprint will create an instance of a unit on start.
        /// </summary>
        [field: SerializeField]
        public bool IsDynamicBlueprint { get; set; }

        /// <summary>
        ///     When a unit is figuring out where to spawn/exist; this frees them from having to worry about where to position on
        ///     map.
        /// </summary>
        [Space]
        [FormerlySerializedAs("PositionsStrategy")]
        public PositionStrategy.PositioningStrategies positionsStrategy =
            PositionStrategy.PositioningStrategies.InFrontOfCamera;

        /// <summary>
        ///     Governs all positional data about where a unit can exist within our world space locally and how it replicates over
        ///     the network if it's networked.
        /// </summary>
        public Location.LocationAuthority defaultLocationAuthority = Location.LocationAuthority.Server;

        /// <summary>
        ///     Object Data is a "do what ever you want" field that replaces having to repeatedly add new fields. We store it using
        ///     a dynamic dictionary and this can be used to store anything very useful!
        /// </summary>
        public Dictionary<string, object> metadata = new();
        #endregion Information

        #region Logger

        /// <summary>
        /// Lazy creation means the logger is only built on first use, not when the type is loaded.
        /// The field is not readonly, because OnRuntimeInitializeOnLoadMethod swaps it out.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy =
            new(() => ZLog.GetLogger<MapLocatableFactoryBlueprint>());
        #endregion Logger
        #endregion Private Fields

        #region Properties
        /// <summary>
        ///     Whether the game is using default context options or not.
        /// </summary>
        public bool UseDefaultContextOptions => _useDefaultContextOptions;

        /// <summary>
        ///     Contains all the default context options this unit will show.
        /// </summary>
        public ContextOptionGroup MapLocatableContextOptions => _mapLocatableContextOptions;

        /// <summary>
        ///     A collection of completely unique, custom or additional options for this unit.
        /// </summary>
        public List<IContextMenuOption> AdditionalContextOptions => _additionalContextOptions;

        /// <summary>
        ///     The Blueprints name. Which is according to the current language set
        /// </summary>
        public string BlueprintName
        {
            // The name that is returned depends on the application language at the moment of
            // reading. See GetName.
            get => GetName();
            // Writing sets the English and Hebrew names to the same value.
            set => SetName(value);
        }

        /// <summary>
        /// The raw serialized English name. Unlike BlueprintName, it applies no fallback to the
        /// asset name.
        /// </summary>
        public string GetEnglishName => blueprintEnglishName;

        /// <summary>
        /// The raw serialized Hebrew name, with no fallback to the asset name.
        /// </summary>
        public string GetHebrewName => blueprintHebrewName;
        #endregion Properties

        #region Logger

        /// <summary>
        /// Every access goes through the current lazy instance, so it picks up a replacement made
        /// after scene load.
        /// </summary>
        private static ILogger Logger => _loggerLazy.Value;
        #endregion Logger
        #region Constructors

        /// <summary>
        ///     Tracks if this unit is a network blueprint that exists on the network.
        ///     Checks if the Skeleton prefab has a Network Object component attached to it. If it does then this unit is
        ///     considered a network blueprint and all state and data is expected to be shared across all network (if the
        ///     network is active).
        /// </summary>
        public bool IsNetworkedBlueprint
        {
            // Computed lazily, and also triggered early from Awake.
            get
            {
                // The networked status is worked out once and cached, so prefab changes after the
                // first read are not picked up.
                if (_networkBlueprintStatusLoaded)
                {
                    return _isNetworkBlueprint;
                }

                // Set the value before the loaded flag, so the flag never reports a status that
                // has not been computed.
                _isNetworkBlueprint = IsNetworkBlueprint();
                _networkBlueprintStatusLoaded = true;

                return _isNetworkBlueprint;
            }
        }

        /// <summary>
        /// Reading the property here computes and caches the network status as soon as the asset
        /// loads, rather than on first use elsewhere.
        /// </summary>
        private void Awake()
        {
            // The discard keeps only the side effect of filling the cache.
            _ = IsNetworkedBlueprint;
        }

        /// <summary>
        ///     The identifier for a specific blueprint
        /// </summary>
        public BlueprintIdentifier BlueprintIdentifier =>
            _blueprintIdentifier ??= new BlueprintIdentifier(BlueprintAddress);
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Static fields can outlive a play session when domain reload is off, so after scene load
        /// a logger that was already created is replaced with a fresh lazy one. A logger that was
        /// never requested is left alone, because it will still be created on first use.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only replace the lazy logger if its value was built. Otherwise the existing lazy
            // still holds an unrun factory and does the same job.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(
                    () => ZLog.GetLogger<MapLocatableFactoryBlueprint>());
            }
        }

        /// <summary>
        /// Uncached check. Use IsNetworkedBlueprint so that it runs only once.
        /// </summary>
        private bool IsNetworkBlueprint()
        {
            // A missing skeleton prefab counts as not networked, and so does a prefab without a
            // NetworkObject on its root. Only the root is checked, not its children.
            return skeletonPrefab != null && skeletonPrefab.GetComponent<Unity.Netcode.NetworkObject>() != null;
        }

        /// <summary>
        /// One value sets both languages. Per-language names can only be set through the serialized
        /// fields.
        /// </summary>
        private void SetName(string value)
        {
            blueprintEnglishName = value;
            blueprintHebrewName = value;
        }

        private string GetName()
        {
            // The language is read from the settings singleton on every call, so the name follows
            // language changes without any caching.
            var language = _Absorber.Core.Singleton.MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Language;
            if (language == SystemLanguage.English)
            {
                // A blank name falls back to the asset name and is written back into the field.
                // After that the field stays filled even if the asset is renamed.
                if (string.IsNullOrEmpty(blueprintEnglishName))
                    blueprintEnglishName = name;
                return blueprintEnglishName;
            }

            // Any language other than English or Hebrew reaches the final return and gets the
            // Hebrew name.
            if (language == SystemLanguage.Hebrew)
            {
                if (string.IsNullOrEmpty(blueprintHebrewName))
                    blueprintHebrewName = name;
                return blueprintHebrewName;
            }

            // This Hebrew field is not given the asset name as a fallback here, so it may come
            // back empty.
            return blueprintHebrewName;
        }
        #endregion Methods
    }
}
