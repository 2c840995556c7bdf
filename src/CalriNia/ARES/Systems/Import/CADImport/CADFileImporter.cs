/*
 * Turns per-format import preferences from the application settings into CADImportSettings, hands
 * them to the general import service, and then forwards model imports to that service. Start-up is
 * a chain of callbacks. Once all services are registered, the import service is fetched. Then
 * either CalnoDex.IsIsar self-initialization followed by a ready app world, or a platform provider
 * using Isar during integration, leads to a wait for the settings provider. After that, settings
 * for the inspector-listed extensions are pushed, recorded and refreshed on every Import-category
 * change. Any other extension has its settings computed on each ImportModel call.
 */
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using System;
using System.Collections.Generic;
using UnityEngine;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using TypeUtils = CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.AppWorldService;
using CalriNia.Services.ApplicationSettingsProvider;

namespace CalriNia.ARES.Systems.Import.CADImport
{
    /// <summary>
    /// A CALRINIA ARES component that is using the generalized <see cref="CalriNiaGeneralImportService"/>
    /// and individualizes it by Ares-CAD-specific rule sets ("CAD").
    /// </summary>
    public class CADFileImporter : BaseCalnoDexMediator
    {
        #region Serialized field declarations ------------------------------------------------------------------
        
        /// <summary>
        /// Extensions whose settings are pushed to the import service once the settings provider is
        /// ready; an entry listed twice is pushed twice but recorded once.
        /// </summary>
        [TooltipAttribute("Settings loaded by extension, at Start")]
        [SerializeField]
        private List<string> _extensionsDeterminationAtStart = new List<string>();

        [SerializeField] private ARESAcknowledgementNotificationContainer _importFailedAcknowledgementContainer;

        /// <summary>
        /// Its SpaceLicenseChanged event is subscribed in Awake, so this reference has to be
        /// assigned in the inspector before Awake runs.
        /// </summary>
        [SerializeField] private LicensingService _licensingManagement;

        #endregion ---------------------------------------------------------------------------------------------

        #region Member field declarations ----------------------------------------------------------------------
        
        /// <summary>
        /// Assigned in OnAllServicesRegistered; license changes, settings pushes and imports all
        /// call into it from then on.
        /// </summary>
        private ICalriNiaGeneralImportService _importService;
        /// <summary>
        /// Assigned only when the settings provider has finished initializing; GetSettingsByPrefix
        /// reads from it, so a settings lookup before that point throws.
        /// </summary>
        private ICalnoDexSettingsProvider _settingsProvider;

        /// <summary>
        /// Extensions whose settings were pushed at start-up; they are refreshed on settings
        /// changes and skipped by the per-import lookup in ImportModel.
        /// </summary>
        private readonly HashSet<string> _determinedSettingExtensions = new HashSet<string>();

        private Transform _modelRoot;

        #endregion ---------------------------------------------------------------------------------------------

        #region Additional Properties --------------------------------------------------------------------------

        private IVeldeLinWorldService _appWorldService => CalnoDex.AppWorldService;

        #endregion ---------------------------------------------------------------------------------------------

        #region Public constants -------------------------------------------------------------------------------

        /// <summary>
        /// Settings category holding every import preference; keys in it are a format prefix
        /// followed by a suffix, e.g. "STEP" + "Scale" = "STEPScale".
        /// </summary>
        private const string SET_CATEGORY_IMPORT = "Import";

        /// <summary>
        /// Both .hlcad and .peldevik map to this single prefix, so they share one set of settings.
        /// </summary>
        public const string KEY_PREF_HLCAD_PELDEVIK = "HLCAD";
        public const string KEY_PREF_OBJ = "OBJ";
        public const string KEY_PREF_GLTF = "GLTF";
        public const string KEY_PREF_JT = "JT";
        public const string KEY_PREF_FBX = "FBX";
        /// <summary>
        /// Prefix for any extension GetPrefixByFileExtension does not recognise, giving keys such
        /// as "DefaultUpVector".
        /// </summary>
        public const string KEY_PREF_DEFAULT = "Default";
        public const string KEY_PREF_ASSETBUNDLE = "AssetBundle";
        /// <summary>
        /// Suffixes appended to a prefix to build the settings keys read in GetSettingsByPrefix.
        /// </summary>
        public const string KEY_SUF_SCALE = "Scale";
        public const string KEY_SUF_COORDSYS = "CoordinateSystem";
        public const string KEY_SUF_UPVEC = "UpVector";
        public const string KEY_SUF_IMPORTUNIT = "ImportUnit";
        public const string KEY_SUF_MIRROR_AXIS = "MirrorAxis";

        public const string EXT_HLCAD = ".hlcad";
        public const string EXT_PELDEVIK = ".peldevik";
        public const string EXT_OBJ = ".obj";
        public const string EXT_GLTF = ".gltf";
        public const string EXT_GLB = ".glb";
        public const string EXT_JT = ".jt";
        public const string EXT_MANIFEST = ".manifest";
        public const string EXT_ASSET_BUNDLE = ".assetbundle";
        public const string EXT_FBX = ".fbx";

        #endregion ---------------------------------------------------------------------------------------------

        #region Public constants for CAD-specific import -------------------------------------------------------

        /// <summary>
        /// Each CAD format below uses one prefix that is shared by all of its extensions.
        /// </summary>
        public const string KEY_PREF_CATIA = "CATIAV5";
        public const string EXT_CATPART = ".CATPart";
        public const string EXT_CATPRODUCT = ".CATProduct";

        public const string KEY_PREF_INVENTOR = "INVENTOR";
        public const string EXT_INVENTOR_IPT = ".ipt";
        public const string EXT_INVENTOR_IAM = ".iam";

        public const string KEY_PREF_PRT = "PRT";
        public const string EXT_PRT = ".prt";

        public const string KEY_PREF_ASM = "ASM";
        public const string EXT_ASM = ".asm";

        public const string KEY_PREF_SOLIDEDGE = "SOLIDEDGE";
        public const string EXT_SOLIDEDGE_ASM = ".asm";
        public const string EXT_SOLIDEDGE_PAR = ".par";
        public const string EXT_SOLIDEDGE_PSM = ".psm";

        public const string KEY_PREF_SOLIDWORKS = "SOLIDWORKS";
        public const string EXT_SOLIDWORKS_SLDPRT = ".sldprt";
        public const string EXT_SOLIDWORKS_SLDASM = ".sldasm";

        public const string KEY_PREF_STEP = "STEP";
        public const string EXT_STEP_STEP = ".step";
        public const string EXT_STEP_STP = ".stp";

        public const string KEY_PREF_STL = "STL";
        public const string EXT_STL = ".stl";

        public const string KEY_PREF_USD = "USD";
        public const string EXT_USD = ".usd";
        public const string EXT_USDA = ".usda";
        public const string EXT_USDC = ".usdc";
        public const string EXT_USDZ = ".usdz";

        public const string KEY_PREF_IFC = "IFC";
        public const string EXT_IFC = ".ifc";

        #endregion ---------------------------------------------------------------------------------------------

        #region Unity messages ---------------------------------------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            // The handler calls _importService, which is only assigned later in
            // OnAllServicesRegistered.
            _licensingManagement.SpaceLicenseChanged += Licensing_SpaceLicenseChanged;
        }

        private void Licensing_SpaceLicenseChanged()
        {
            // Re-reads the license on every change and switches the extended importers on or off
            // to match.
            var canExportCadExtended = _licensingManagement.IsEvdaRexLicensed();
            _importService.ActivateLicensedImporters(canExportCadExtended);
        }
        #endregion ---------------------------------------------------------------------------------------------

        protected override void OnAllServicesRegistered(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            _importService = CalnoDex.GetService<ICalriNiaGeneralImportService>();

            base.OnAllServicesRegistered(eventArgs);

            // With CalnoDex.IsIsar set, initialization waits until the import service reports
            // self-initialization; otherwise, among the paths here, only
            // OnPlatformProviderInitialized can start InitializeImportService.
            if (CalnoDex.IsIsar)
            {
                RegisterToServiceSelfInitialization<ICalriNiaGeneralImportService>(OnIsarRequirementsFulfilled);
            }
        }

        private void OnIsarRequirementsFulfilled(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            // If the world service is already initialized, initialization runs at once; otherwise
            // it is deferred to the world service's InitializationComplete event, and both paths
            // end in InitializeImportService.
            if (_appWorldService.IsInitialized)
            {
                OnAppWorldReady(null);
            }
            else
            {
                CalnoDex
                    .RegisterToServiceInitializationEvents<VeldeLinWorldService>(
                        OnAppWorldReady, CalnoDex.ServiceInitializationEventType.InitializationComplete);
            }
        }

        private void OnAppWorldReady(CalnoDex.ServiceRegistryEventArgs obj)
        {
            InitializeImportService();
        }

        protected override void OnPlatformProviderInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            base.OnPlatformProviderInitialized(eventArgs);

            // Alternative start path: when Isar is used during platform integration,
            // initialization starts here without waiting for the app world.
            if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.DuringPlatformIntegrationProvider)
            {
                InitializeImportService();
            }
        }

        private void InitializeImportService()
        {      
            // Defers the real work until the settings provider has completed initialization,
            // because GetSettingsByPrefix reads from it.
            RegisterToServiceInitializationCompleted<ICalnoDexSettingsProvider>(AllServices_InitializationCompleted);
        }

        private void AllServices_InitializationCompleted(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            _settingsProvider = CalnoDex.ApplicationSettingsProvider;
            // From here on, any change to the Import category re-pushes settings for every
            // recorded extension.
            _settingsProvider.SettingsDataChanged += SettingsProvider_SettingsChanged;

            foreach (string extension in _extensionsDeterminationAtStart)
            {
                // Start-up extensions always use the configured scale, since defaultScaling is
                // left false.
                var importSettings = GetImportSettingsByExtension(extension);

                _importService.SetSettings(extension, importSettings);

                if (!_determinedSettingExtensions.Contains(extension))
                {
                    _determinedSettingExtensions.Add(extension);
                }
            }

            // Signalled only after every start-up extension has its settings, so the service
            // becomes ready with them already in place.
            _importService.OnInitializationCompletedSuccessfully();
        }

        private void SettingsProvider_SettingsChanged(IParsedSettingsContainer container, bool isDirty)
        {
            // Changes in other categories are ignored, and only recorded extensions are refreshed,
            // not those resolved on demand in ImportModel.
            if (container.Category != SET_CATEGORY_IMPORT)
                return;
            
            foreach (string extension in _determinedSettingExtensions)
            {
                var importSettings = GetImportSettingsByExtension(extension);

                _importService.SetSettings(extension, importSettings);
            }
        }

        /// <summary>
        /// Resolves the extension to its prefix and reads that prefix's keys, e.g. ".glb" -&gt;
        /// "GLTF" -&gt; "GLTFScale"; with defaultScaling true the stored scale is ignored and (1,1)
        /// is used.
        /// </summary>
        public CADImportSettings GetImportSettingsByExtension(string extension, bool defaultScaling = false)
        {
            var fileImportPrefix = GetPrefixByFileExtension(extension);
            return GetSettingsByPrefix(fileImportPrefix, defaultScaling);
        }

        public int RequestRegisteredImportId()
        {
            return _importService.RegisterNextImportId();
        }

        /// <summary>
        /// Calls upon <see cref="CalriNiaGeneralImportService.TryImport"/> and delegates the import attempt.
        /// </summary>
        /// <param name="file">The <see cref="ICalriNiaFile"/> to import.</param>
        /// <param name="args">If successful, a non-<c>Null</c> <see cref="FileImportEventArgs"/>
        /// reference that is handed to all import event handlers.</param>
        /// <returns>Whether the import attempt succeeded.</returns>
        public bool ImportModel(ICalriNiaFile file, out FileImportEventArgs args, bool defaultScaling = false)
        {
            args = null;
            CalnoDex.DebugLog($"Importing model...", this);

            try
            {
                string extension = file.Extension;

                // Recorded extensions already have settings in the service, so defaultScaling has
                // no effect on them; any other extension is resolved and pushed on every call,
                // honouring defaultScaling, and is never recorded.
                if (!_determinedSettingExtensions.Contains(extension))
                {
                    var importSettings = GetImportSettingsByExtension(extension, defaultScaling);
                    _importService.SetSettings(extension, importSettings);
                }

                if (!_importService.TryImport(file, out args))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from a null file or from a settings provider not
                // yet assigned, is logged and reported as a failed import instead of being thrown.
                Debug.LogException(ex, this);
                return false;
            }
            
            return true;
        }

        private CADImportSettings GetSettingsByPrefix(string prefix, bool defaultScaling)
        {
            // The Import container's settings dictionary; each lookup below keeps its default when
            // its key is absent.
            var settings = _settingsProvider.GetParsedSettingsContainer(SET_CATEGORY_IMPORT).Settings;

            // Defaults used when keys are missing: scale 1:1, left-handed, Y up, no mirroring.
            var scale = ScaleType.Scale_1_1;
            var coordSys = CoordinateSystemType.LeftHanded;
            var upVector = TypeUtils.UpVector.Y;
            MultiToggle mirrorAxis = default;

            //Scale
            var keyScale = prefix + KEY_SUF_SCALE;
            Vector2 scaleValue = Vector2.one;
            // With defaultScaling true, both branches leave scaleValue at (1,1). Otherwise a
            // stored value is an index into ScaleType, e.g. 5 -> Scale_1_100 -> (1, 100), and a
            // missing key falls back to Scale_1_1, which is also (1,1).
            if (settings.ContainsKey(keyScale))
            {
                if (defaultScaling == false)
                    scaleValue = GetScaleByScaleIndex((int)settings[keyScale]);
            }
            else
            {
                if (defaultScaling == false)
                    scaleValue = GetScale(scale);
            }

            //coord
            var keyCoordSys = prefix + KEY_SUF_COORDSYS;
            // The stored value is cast straight to the enum: 0 is LeftHanded and 1 is RightHanded.
            if (settings.ContainsKey(keyCoordSys))
                coordSys = (CoordinateSystemType)settings[keyCoordSys];

            //upvec
            var keyUpVec = prefix + KEY_SUF_UPVEC;
            if (settings.ContainsKey(keyUpVec))
                upVector = (TypeUtils.UpVector)settings[keyUpVec];

            var keyMirrorAxis = prefix + KEY_SUF_MIRROR_AXIS;
            if (settings.ContainsKey(keyMirrorAxis))
            {
                mirrorAxis = (MultiToggle)settings[keyMirrorAxis];
            }

            //convert to import service settings
            var isLeftHanded = coordSys == CoordinateSystemType.LeftHanded;
            // The chosen up vector becomes the rotation passed to CADImportSettings.
            var rotation = upVector.GetOrientation();

            // Without a toggle map, every axis factor stays 1 (Vector3.one).
            var warpMirrorAxis = mirrorAxis.MultiToggleMap == null ? Vector3.one : GetMirrorAxis(mirrorAxis);
            return new CADImportSettings(rotation, scaleValue, isLeftHanded, warpMirrorAxis);
        }

        /// <summary>
        /// Builds one factor per axis, -1 for a mirrored axis and 1 otherwise; e.g. a map {X: true,
        /// Z: false} gives (-1, 1, 1).
        /// </summary>
        private Vector3 GetMirrorAxis(MultiToggle mirrorAxis)
        {
            var xChanged = GetCertainAxis(mirrorAxis, "X");
            var yChanged = GetCertainAxis(mirrorAxis, "Y");
            var zChanged = GetCertainAxis(mirrorAxis, "Z");

            return new Vector3(xChanged, yChanged, zChanged);
        }

        private float GetCertainAxis(MultiToggle mirrorAxis, string axis)
        {
            var map = mirrorAxis.MultiToggleMap;

            int changedAxisValue = 1;
            // An axis missing from the map, or mapped to anything other than true, keeps factor 1.
            if (map.ContainsKey(axis))
            {
                changedAxisValue = map[axis] is true ? -1 : 1;
            }

            return changedAxisValue;
        }

        /// <summary>
        /// Stored coordinate-system settings are these ordinals, so the member order is
        /// significant.
        /// </summary>
        enum CoordinateSystemType
        {
            LeftHanded,
            RightHanded
        }

        /// <summary>
        /// Scale settings store ordinals 0 to 6, so reordering members changes the meaning of saved
        /// values; each name reads as first_second, matching the two components GetScale returns.
        /// </summary>
        internal enum ScaleType
        {
            Scale_1000_1,
            Scale_100_1,
            Scale_10_1,
            Scale_1_1,
            Scale_1_10,
            Scale_1_100,
            Scale_1_1000
        }

        /// <summary>
        /// No range check is made: an int outside 0 to 6 casts to an unnamed ScaleType and yields
        /// (1,1) through GetScale.
        /// </summary>
        public Vector2 GetScaleByScaleIndex(int index)
        {
            return GetScale((ScaleType) index);
        }

        private Vector2 GetScale(ScaleType type)
        {
            // This start value (1,1) is what any value without a matching case returns.
            var scale = Vector3.one;

            switch (type)
            {
                case ScaleType.Scale_1_1:
                    scale = Vector2.one;
                    break;
                case ScaleType.Scale_1_10:
                    scale = new Vector2(1, 10);
                    break;
                case ScaleType.Scale_1_100:
                    scale = new Vector2(1, 100);
                    break;
                case ScaleType.Scale_1_1000:
                    scale = new Vector2(1, 1000);
                    break;
                case ScaleType.Scale_10_1:
                    scale = new Vector2(10, 1);
                    break;
                case ScaleType.Scale_100_1:
                    scale = new Vector2(100, 1);
                    break;
                case ScaleType.Scale_1000_1:
                    scale = new Vector2(1000, 1);
                    break;
            }

            return scale;
        }

        /// <summary>
        /// Matching is case-insensitive and the first match wins, e.g. ".STP" -&gt; "STEP" and
        /// ".Glb" -&gt; "GLTF"; an unmatched extension returns "Default", and a null one throws in
        /// IsEqual.
        /// </summary>
        public static string GetPrefixByFileExtension(string fileExtension)
        {
            string fileExt = fileExtension;
            if (IsEqual(fileExt, EXT_JT)) return KEY_PREF_JT;
            if (IsEqual(fileExt, EXT_IFC)) return KEY_PREF_IFC;
            if (IsEqual(fileExt, EXT_FBX)) return KEY_PREF_FBX;
            if (IsEqual(fileExt, EXT_OBJ)) return KEY_PREF_OBJ;
            if (IsEqual(fileExt, EXT_GLTF) || IsEqual(fileExt, EXT_GLB)) return KEY_PREF_GLTF;
            if (IsEqual(fileExt, EXT_HLCAD) || IsEqual(fileExt, EXT_PELDEVIK)) return KEY_PREF_HLCAD_PELDEVIK;
            if (IsEqual(fileExt, EXT_CATPART) || IsEqual(fileExt, EXT_CATPRODUCT)) return KEY_PREF_CATIA;
            if (IsEqual(fileExt, EXT_INVENTOR_IPT) || IsEqual(fileExt, EXT_INVENTOR_IAM)) return KEY_PREF_INVENTOR;
            if (IsEqual(fileExt, EXT_PRT)) return KEY_PREF_PRT;
            // Because .asm is checked here first, it resolves to ASM.
            if (IsEqual(fileExt, EXT_ASM)) return KEY_PREF_ASM;
            if (IsEqual(fileExt, EXT_ASM) || IsEqual(fileExt, EXT_SOLIDEDGE_PAR) || IsEqual(fileExt, EXT_SOLIDEDGE_PSM)) return KEY_PREF_SOLIDEDGE;
            if (IsEqual(fileExt, EXT_SOLIDWORKS_SLDPRT) || IsEqual(fileExt, EXT_SOLIDWORKS_SLDASM)) return KEY_PREF_SOLIDWORKS;
            if (IsEqual(fileExt, EXT_STEP_STEP) || IsEqual(fileExt, EXT_STEP_STP)) return KEY_PREF_STEP;
            if (IsEqual(fileExt, EXT_STL)) return KEY_PREF_STL;
            if (IsEqual(fileExt, EXT_USD) || IsEqual(fileExt, EXT_USDA) || IsEqual(fileExt, EXT_USDC)  || IsEqual(fileExt, EXT_USDZ)) return KEY_PREF_USD;
            if (IsEqual(fileExt, EXT_MANIFEST) || IsEqual(fileExt, EXT_ASSET_BUNDLE)) return KEY_PREF_ASSETBUNDLE;

            return KEY_PREF_DEFAULT;
        }

        private static bool IsEqual(string fileExt, string extPattern)
        {
            return fileExt.Equals(extPattern, StringComparison.OrdinalIgnoreCase);
        }
    }
}
