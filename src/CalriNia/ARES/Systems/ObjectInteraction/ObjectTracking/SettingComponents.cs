/*
 * Resolves where VisionLib files live, writes an auto-init tracker config as JSON, and pushes
 * tracking settings into runtime parameters. Initialize takes the tracking mediator, turns the
 * inspector-chosen directory types into path bundles and local file paths, and starts a background
 * license update. If either type has no matching definition, it returns early with the paths
 * unset. EnsureConfigFile then wipes and recreates the local VLib folder, serializes a config
 * built from the mediator's flags and current profile, and raises ConfigFileCreated on the main
 * thread. InitializeRuntimeParameters must run before UpdateSettings or ApplyAllSettings, and
 * again after Deinitialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.Services.FileIOService;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Application = UnityEngine.Application;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    [Serializable]
    public class SettingComponents
    {
        [SerializeField]
        VisionLibDirectoryType _licensePath = VisionLibDirectoryType.LOCAL_STORAGE_DIR;
        [SerializeField]
        VisionLibDirectoryType _autoInitPath = VisionLibDirectoryType.LOCAL_STORAGE_DIR;
        [SerializeField]
        string _licenseFileName = "visionLibLicense.xml";
        /// <summary>
        /// Searched by directory type in TryGetVisionLibBundle. Only the first definition for a
        /// type counts; later ones with the same type are ignored.
        /// </summary>
        [SerializeField] private List<VisionLibPathCalriNiaPathBundleDefinition> _wrappingBundleDefinitions =
            new List<VisionLibPathCalriNiaPathBundleDefinition>();

        /// <summary>
        /// Deinitialize replaces this with a fresh, uninitialized instance.
        /// </summary>
        private RuntimeParameterManager _runtimeParamManager = new RuntimeParameterManager();
        
        /// <summary>
        /// Filled by Initialize and nulled by Deinitialize.
        /// </summary>
        [Header("Debug")]
        [SerializeField] VisionLibPathBundle _licenseFilePath;
        [SerializeField] VisionLibPathBundle _configFilePath;
        [SerializeField] VisionLibPathBundle _imageDetectionPath;
        [SerializeField] VisionLibPathBundle _cachePath;
        
        public event Action<ICalriNiaFile> ConfigFileCreated;
        public ICalriNiaFile LicenseFile { get; private set; }

        public ICalriNiaFile ConfigFile { get; private set; }
        
        internal VisionLibPathBundle LicenseFilePath => _licenseFilePath;
        internal VisionLibPathBundle ConfigFilePath => _configFilePath;
        
        [SerializeField] private VisionLibPathBundle _visionLibPathBundle;
        private VisionLibPathBundle _autoInitPathBundle;
        /// <summary>
        /// A local filesystem path used for directory and file I/O. The bundles, by contrast, carry
        /// the VisionLib URIs written into the config contents.
        /// </summary>
        private string _autoInitFolderPath;
        
        private VisionLibPathBundle _licenseBundle;
        
        /// <summary>
        /// Must be injected before Initialize runs, because the background task started there
        /// dereferences it.
        /// </summary>
        [Inject]
        private VisionLibLicenseProvider _visionLibLicenseProvider;

        private VisionLibModelTrackingMediator _trackingMediator;
        
        /// <summary>
        /// Returns false with an empty bundle when no definition has this directory type. Otherwise
        /// the URI gets a prefix chosen by type (the persistent data path for local storage), plus
        /// the definition's custom sub path when that is not blank.
        /// </summary>
        private bool TryGetVisionLibBundle(DeviceModel deviceModel, VisionLibDirectoryType type,
            out VisionLibPathBundle bundle)
        {
            var matched = _wrappingBundleDefinitions.FirstOrDefault(b => b.VisionLibDirectory == type);
            bundle = new VisionLibPathBundle();
            
            if (matched == null)
                return false;

            // Directory types not listed here leave VisionLibUri as the new bundle set it.
            switch (type)
            {
                case VisionLibDirectoryType.LOCAL_STORAGE_DIR:
                    bundle.VisionLibUri = GetVisionLibUri(deviceModel);
                    break;
                case VisionLibDirectoryType.STREAMING_ASSETS_DIR:
                    bundle.VisionLibUri = "streaming-assets-dir:";
                    break;
                case VisionLibDirectoryType.PROJECT_DIR:
                    bundle.VisionLibUri = "project-dir:";
                    break;
                case VisionLibDirectoryType.CAPTURE_DIR:
                    bundle.VisionLibUri = "capture-dir:";
                    break;
            }

            // Blank sub paths are skipped. For example, local storage with sub path "Models" gives
            // persistentDataPath combined with "Models", while "  " gives just persistentDataPath.
            if (!String.IsNullOrWhiteSpace(matched.TargetPath.CustomSubPath))
            {
                bundle.VisionLibUri = Path.Combine(bundle.VisionLibUri, matched.TargetPath.CustomSubPath) ;
            }
            
            // Path.Combine over a one-element array returns that element unchanged, so DisplayPath
            // is simply the target's full path.
            bundle.DisplayPath = Path.Combine(new string[] { matched.TargetPath.GetFullPath() });

            return true;
            
        }

        /// <summary>
        /// Local storage resolves to Unity's persistentDataPath for every device model.
        /// </summary>
        private string GetVisionLibUri(DeviceModel deviceModel)
        {
            return Application.persistentDataPath;
        }

        /// <summary>
        /// Clears the resolved paths and files and swaps in a new RuntimeParameterManager, so
        /// runtime parameters must be initialized again. The mediator, license bundle and folder
        /// path are kept.
        /// </summary>
        public void Deinitialize()
        {
            _autoInitPathBundle = null;
            _configFilePath = null;
            _imageDetectionPath = null;
            _cachePath = null;
            _licenseFilePath = null;
            LicenseFile = null;
            ConfigFile = null;
            _visionLibPathBundle = null;
            _runtimeParamManager = new RuntimeParameterManager();
        }
        
        /// <summary>
        /// Must run before EnsureConfigFile and the Apply methods, which read the mediator and the
        /// paths set here.
        /// </summary>
        public void Initialize(VisionLibModelTrackingMediator trackingMediator)
        {
            _trackingMediator = trackingMediator;
            var deviceModel = trackingMediator.DeviceModel;
            
            // The auto-init bundle is resolved first. A failure here returns before the license
            // bundle is tried.
            if (!TryGetVisionLibBundle(deviceModel, _autoInitPath, out _visionLibPathBundle))
                return;
            
            if (!TryGetVisionLibBundle(deviceModel, _licensePath, out _licenseBundle))
                return;
            
            // Every bundle below is derived from the auto-init bundle except the license path,
            // which hangs off the license bundle.
            _autoInitPathBundle = new VisionLibPathBundle(_visionLibPathBundle, "VLib");
            // Always under persistentDataPath, whatever directory type _autoInitPath names.
            // EnsureAutoInitDirectory deletes and recreates this folder.
            _autoInitFolderPath = Path.Combine(Application.persistentDataPath, "VLib");
            _configFilePath = new VisionLibPathBundle(_autoInitPathBundle, "config.vl");
            _imageDetectionPath = new VisionLibPathBundle(_autoInitPathBundle, "ID/");
            var cachePathString = "ID/c";
            _cachePath = new VisionLibPathBundle(_autoInitPathBundle,  cachePathString);
            _licenseFilePath = new VisionLibPathBundle(_licenseBundle, _licenseFileName);
            
            // Local paths for the file objects: the license file sits directly in
            // persistentDataPath, the config file in its VLib subfolder.
            string filePathLocal = Path.Combine(Application.persistentDataPath, _licenseFileName);
            string configPathLocal = Path.Combine(Application.persistentDataPath, "VLib", "config.vl");

            LicenseFile = new CalriNiaFile(filePathLocal, false);
            ConfigFile = new CalriNiaFile(configPathLocal, false);
           
            // Started on the thread pool and not awaited. Initialize returns before the license
            // state update finishes, and exceptions thrown there do not reach the caller.
            _= Task.Run(async () => 
                await _visionLibLicenseProvider.UpdateDeveloperLicenseStateAsync(this));
        }

        public void InitializeRuntimeParameters()
        {
            _runtimeParamManager.Initialize();
        }

        /// <summary>
        /// Returns at once. Completion is signalled only through ConfigFileCreated.
        /// </summary>
        public void EnsureConfigFile(bool applySettings)
        {
            _= Task.Run(async () => 
                await EnsureConfigFileAsync(applySettings));
        }
        
        /// <summary>
        /// Reapplies every runtime setting, exactly as ApplyAllSettings does, apart from the log
        /// line.
        /// </summary>
        public void UpdateSettings()
        {
            Debug.Log("Settings changed.");
            
            ApplyRuntimeSettings();
        }
        
        public void ApplyAllSettings()
        {
            ApplyRuntimeSettings();
        }

        private async Task EnsureConfigFileAsync(bool applySettings)
        {
            // The folder must exist before the file is written, so the wipe and recreate finish
            // first.
            await EnsureAutoInitDirectory();
            await CreateConfigFileAsync(_autoInitFolderPath, applySettings);
            
        }
        
        /// <summary>
        /// Recursively deletes any existing VLib folder, which removes the earlier config.vl and
        /// anything else inside, then recreates it empty. A failed delete is only logged, and
        /// CreateDirectory on a surviving folder does nothing. A failure in CreateDirectory is not
        /// caught and stops the config from being written.
        /// </summary>
        private async Task EnsureAutoInitDirectory()
        {
           await Task.Run(() =>
            {
                try
                {
                    if (Directory.Exists(_autoInitFolderPath))
                    {
                        Directory.Delete(_autoInitFolderPath, true);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                Directory.CreateDirectory(_autoInitFolderPath);
            });
        }
        
        private async Task CreateConfigFileAsync(string targetDirectoryPath, bool applySettings)
        {
            // HoloLens is decided by the mediator's device model alone, and calibration is off for
            // every config written here.
            var settings = new ConfigSettings
            {
                CachePath = _cachePath.VisionLibUri,
                ImagePath = _imageDetectionPath.VisionLibUri,
                IsIsar = _trackingMediator.UseIsar,
                IsAutoInit = _trackingMediator.UseAutoInit,
                IsHololens = _trackingMediator.DeviceModel == DeviceModel.HoloLens_2,
                UseCalibration = false
            };
            
            var configFileObject = new CustomVisionLibConfigFile(settings);
            
            // Without applySettings, the tracker parameters keep the Parameters class defaults,
            // such as keyFrameDistance 5 and laplaceThreshold 1.
            if (applySettings)
            {
                CustomizeConfigFile(configFileObject);
            }

            // Ignoring nulls drops unused sections from the JSON. For example, a standalone,
            // non-Isar, non-auto-init config has no "input" key and no "autoInit" key, and a null
            // calibration is left out.
            var jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            
            var serializedObject = JsonConvert.SerializeObject(configFileObject, Formatting.Indented, jsonSerializerSettings);
            
            var configFilePath = Path.Combine(targetDirectoryPath, "config.vl");

            // WriteAllText overwrites any existing config.vl. The write runs on the thread pool.
            await Task.Run(() =>
            {
                File.WriteAllText(configFilePath, serializedObject);
            });

            // If the file object cannot be built, ConfigFile keeps its previous value, and the
            // event below still fires with that value.
            try
            {
                ConfigFile = new CalriNiaFile(configFilePath, false);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            
            OnConfigFileCreated(ConfigFile);
        }
        
        /// <summary>
        /// Copies only the three basic values from the current profile; the floats widen to double
        /// on assignment.
        /// </summary>
        private void CustomizeConfigFile(CustomVisionLibConfigFile newConfigFileObject)
        {
            var settings = _trackingMediator.TrackingSettings;

            var currentProfile = settings.GetTrackingProfileByKey(settings.CurrentProfileKey);

            var parameters = newConfigFileObject.tracker.parameters;
            
            parameters.laplaceThreshold = currentProfile.BasicParameters.LaplaceThreshold;
            parameters.normalThreshold = currentProfile.BasicParameters.NormalThreshold;
            parameters.keyFrameDistance = currentProfile.BasicParameters.KeyFrameDistance;

        }

        /// <summary>
        /// Applies the line model, then the basic tracking values, then the debug image, then the
        /// field of view. All of these go through the runtime parameter manager, so nothing changes
        /// until InitializeRuntimeParameters has found the scene objects.
        /// </summary>
        private void ApplyRuntimeSettings()
        {
            var settings = _trackingMediator.TrackingSettings;
            
            var profile = settings.GetTrackingProfileByKey(settings.CurrentProfileKey);
            
            bool showLineModel = settings.DebugSettings.ShowLineModel;
            ShowLineModel(showLineModel);
            
            var parameters = profile.BasicParameters;
            ApplyTrackingParameters(parameters);

            ShowDebugImage(settings.DebugSettings.ShowDebugView);
            _runtimeParamManager.ApplyFieldOfViewParam(settings.TrackerControlSettings.CurrentFieldOfView);

        }

        private void ApplyTrackingParameters(TrackingParameters pars)
        {
            _runtimeParamManager.ApplyTrackingParameters(pars);
        }

        private void ShowLineModel(bool isEnabled)
        {
            _runtimeParamManager.ApplyShowLineModelParam(isEnabled);
        }
        
        public void ShowDebugImage(bool isEnabled)
        {
           _runtimeParamManager.ApplyShowDebugImageParam(isEnabled);
        }

        /// <summary>
        /// Called on a thread-pool thread after the write, so the event is queued onto the main
        /// thread. The second null check covers subscribers that unsubscribe before the queued
        /// action runs.
        /// </summary>
        private void OnConfigFileCreated(ICalriNiaFile file)
        {
            if (ConfigFileCreated != null)
            {
                CalnoDex.EnqueueActionToMainThreadQueue(() => ConfigFileCreated?.Invoke(file));
            }
        }
        
        /// <summary>
        /// The JsonProperty names fix the top-level keys; nested classes are serialized by their
        /// field names.
        /// </summary>
        [Serializable]
        public class CustomVisionLibConfigFile
        {
            [JsonProperty("$schema")]
            public string SCHEMA = "https://docs.visionlib.com/v2.0.2/vl.schema.json";
            [JsonProperty("type")]
            public string type = "VisionLibTrackerConfig";
            [JsonProperty("version")]
            public int version = 1;
            [JsonProperty("meta")]
            public Meta meta = new Meta();
            [JsonProperty("tracker")]
            public Tracker tracker;
            [JsonProperty("input")]
            public InputCamera input;

            public CustomVisionLibConfigFile(ConfigSettings configSettings)
            {
                Initialize(configSettings);
            }
            
            /// <summary>
            /// The device choice sets the tracker type and the input. HoloLens gets one camera
            /// source and extendible tracking. A standalone config gets an inject source only with
            /// Isar, and otherwise has no input section at all.
            /// </summary>
            private void Initialize(ConfigSettings configSettings)
            {
                tracker = new Tracker();
                if (configSettings.IsHololens)
                {
                    // HoloLens configuration
                    meta.name = "AutoInit Tracker for HoloLens";
                    meta.description = "AutoInit tracking configuration file for HoloLens";
                    tracker.type =  "holoLensModelTracker";
                    tracker.parameters.extendibleTracking = true;
                    input = new InputCamera()
                    {
                        useImageSource = "cameraHololens"
                    };

                    // Index 0 always exists, because InputCamera starts with a one-element source
                    // array.
                    var source = input.imageSources[0];
                    source.name = "cameraHololens";
                    source.data.calibration = null;

                }
                else 
                {
                    // Settings for general Camera
                    meta.name = "AutoInit Tracker for Standalone";
                    meta.description = "AutoInit tracking tracking configuration file";
                    tracker.type = "modelTracker";
                    tracker.parameters.extendibleTracking = false;
                    
                    //Isar settings
                    if (configSettings.IsIsar)
                    {
                        input = new InputCamera()
                        {
                            useImageSource = "inject0"
                        };
                        var imageSource = input.imageSources[0];
                        imageSource.name = "inject0";
                        imageSource.type = "inject";
                        if(configSettings.UseCalibration)
                        {
                            imageSource.data.calibration = new Calibration();
                        }
                        imageSource.data = null;
                    }
                }

                // A null autoInit is left out of the JSON by the serializer settings.
                if(configSettings.IsAutoInit)
                {
                    tracker.parameters.autoInit = new AutoInit(configSettings);
                }
                else
                {
                    tracker.parameters.autoInit = null;
                }
            }
        }
    }

    /// <summary>
    /// Its paths are the URIs of the bundles built from "ID/" and "ID/c" in Initialize. writeDebug
    /// is on in every generated config.
    /// </summary>
    [Serializable]
    public class AutoInit
    {
        public string cacheDir;
        public string writeDebugPath;
        public bool writeDebug = true;

        public AutoInit(ConfigSettings configSettings)
        {
            writeDebugPath = configSettings.ImagePath;
            cacheDir = configSettings.CachePath;
        }
    }


    [Serializable]
    public class Calibration
    {
        public double s = 0.0;
        public int width = 1504;
        public int height = 846;
        public double fx = 1.816954990630631;
        public double fy = 1.820663570185615;
        public double cx = 0.492958381413165;
        public double cy = 0.453742099429864;
    }


    /// <summary>
    /// Filled once in CreateConfigFileAsync and read by the config file and AutoInit constructors.
    /// </summary>
    public class ConfigSettings
    {
        public string CachePath;
        public string ImagePath;
        public bool IsIsar;
        public bool IsAutoInit;
        public bool IsHololens;
        public bool IsStandalone;
        public bool SetCameraInConfig;
        public bool UseCalibration;
    }


    /// <summary>
    /// Serialized as the image source's data object. fieldOfView defaults to the same "wide" string
    /// the runtime manager writes for Wide.
    /// </summary>
    [Serializable]
    public class Data
    {
        public int cameramode;
        public bool useColor;
        public bool undistort = true;

        //For standard camera
        public Calibration calibration;
        
        public string fieldOfView = "wide";
        
        //For Hololens
        public string deviceID;
    }

    [Serializable]
    public class ImageSources
    {
        public string name;
        public string type = "camera";
        public Data data = new Data();
    }


    /// <summary>
    /// useImageSource names the source to use, so the config initializer sets it equal to
    /// imageSources[0].name.
    /// </summary>
    [Serializable]
    public class InputCamera
    {
        public string useImageSource;
        public ImageSources[] imageSources = new ImageSources[] { new ImageSources() {   } };
    }


    [Serializable]
    public class Meta
    {
        public string name;
        public string description;
        public string author = "CalriNia";
    }


    /// <summary>
    /// These defaults go into every config. Only keyFrameDistance, laplaceThreshold and
    /// normalThreshold are overridden, and only when settings are applied.
    /// </summary>
    [Serializable]
    public class Parameters
    {
        public bool useColor;
        public bool extendibleTracking;
        public AutoInit autoInit;

        //Sensitive parameters
        public string metric = "m";
        public int keyFrameDistance = 5;
        public double laplaceThreshold = 1;
        public double normalThreshold = 0.30000001192092896;
        public bool showLineModel = true;
        public bool showLineModelLost = true;
    }

    [Serializable]
    public class Tracker
    {
        public string type;
        public int version = 1;

        public Parameters parameters;

        /// <summary>
        /// Creating parameters here lets the config initializer set fields on them without a null
        /// check.
        /// </summary>
        public Tracker()
        {
            parameters = new Parameters();
        }
    }
}
