/*
 * Holds the tracking components of one session. InstantiateTrackingComponents picks the platform
 * definition matching the mediator's device model, instantiates its prefab under the mediator,
 * caches the components found in it, and sets the configuration and license paths from the
 * mediator's settings. AddTrackingModelComponent and RemoveTrackingModelComponents manage
 * TrackingModel components on tracking references. Deinitialize tears everything down with
 * immediate destruction. IsarTrackingPlatformDefinition pairs a device model with the prefab to
 * use.
 */
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using CalriNia.VeldeLin.Utilities.EnumUtils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Visometry.VisionLib.SDK.Core;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    [System.Serializable]
    internal class TrackingComponents
    {
        [SerializeField] private List<IsarTrackingPlatformDefinition> _platformDefinitions;
        public List<IsarTrackingPlatformDefinition> PlatformDefinitions => _platformDefinitions;

        public List<TrackingModel> TrackingModels = new List<TrackingModel>();
        private string _trackingAnchorName = "TrackedObject";

        private VisionLibModelTrackingMediator _trackingMediator;
        /// <summary>
        /// Recomputed on every access: the first definition whose device model flag is set in the
        /// mediator's DeviceModel, so list order decides ties. It needs _trackingMediator, so it is
        /// usable only after InstantiateTrackingComponents.
        /// </summary>
        private IsarTrackingPlatformDefinition _currentPlatform => _platformDefinitions.FirstOrDefault(platformDefs => _trackingMediator.DeviceModel.IsFlagSet(platformDefs.DeviceModel));

        private GameObject _vlTracking;
        private TrackingConfiguration _trackingConfig;
        public TrackingConfiguration TrackingConfig { get { return _trackingConfig; } private set { _trackingConfig = value; } }
        private TrackingManager _trackingManager;
        public TrackingManager TrackingManager { get { return _trackingManager; } private set { _trackingManager = value; } }
        private GeneralSettings _generalSettings;
        public GeneralSettings GeneralSettings { get { return _generalSettings; } private set { _generalSettings = value; } }
        private ModelTracker _modelTracker;
        public ModelTracker ModelTracker { get { return _modelTracker; } private set { _modelTracker = value; } }
        private TrackingStateProvider _trackingStateProvider;
        public TrackingStateProvider TrackingStateProvider { get { return _trackingStateProvider; } private set { _trackingStateProvider = value; } }

        private BaseVisionLibInitializer _initializer;
        /// <summary>
        /// Null when the cached initializer is a different subtype.
        /// </summary>
        public VisLibIsarInitPoseInitializer InitPoseInitializer { get { return _initializer as VisLibIsarInitPoseInitializer; } }
        public BaseVisionLibInitializer Initializer { get { return _initializer; } private set { _initializer = value; } }
        public string TrackingAnchorName => _trackingAnchorName;

        public void Deinitialize()
        {
            // The initializer is deinitialized first, while it still exists.
            if (Initializer)
            {
                Initializer.Deinitialize();
            }

            // Destroying the prefab instance first also destroys the cached child components, so
            // the following calls usually just null their references.
            this.EnforceDestroy(ref _vlTracking);
            this.EnforceGameObjectDestroy(ref _trackingConfig);
            this.EnforceGameObjectDestroy(ref _trackingManager);
            this.EnforceGameObjectDestroy(ref _generalSettings);
            this.EnforceGameObjectDestroy(ref _modelTracker);
            this.EnforceGameObjectDestroy(ref _trackingStateProvider);
            this.EnforceGameObjectDestroy(ref _initializer);

            // Only the local copy is nulled by EnforceDestroy; the list is cleared afterwards.
            for (int i = 0; i < TrackingModels.Count; i++)
            {
                TrackingModel trackingModel = TrackingModels[i];
                this.EnforceDestroy(ref trackingModel);
            }
            TrackingModels.Clear();
        }

        public bool InstantiateTrackingComponents(VisionLibModelTrackingMediator trackingMediator)
        {
            _trackingMediator = trackingMediator;

            // Returns false without instantiating anything when no definition matches, so callers
            // must check the result.
            if (_currentPlatform == null)
            {
                return false;
            }

            Transform mediatorTransform = _trackingMediator.transform;
            GameObject vlTrackingGo = Object.Instantiate(_currentPlatform.PrefabContainer, mediatorTransform);

            _initializer = vlTrackingGo.GetComponentInChildren<BaseVisionLibInitializer>();
            TrackingStateProvider = vlTrackingGo.GetComponentInChildren<TrackingStateProvider>();

            var settingComps = _trackingMediator.Settings;
            TrackingConfig = vlTrackingGo.GetComponentInChildren<TrackingConfiguration>();
            // The prefab must contain a TrackingConfiguration, since the lookup result is used at
            // once.
            TrackingConfig.SetConfigurationPath(settingComps.ConfigFilePath.VisionLibUri);
            TrackingConfig.SetLicensePath(settingComps.LicenseFilePath.VisionLibUri);
            TrackingManager = vlTrackingGo.GetComponentInChildren<TrackingManager>();
            GeneralSettings = vlTrackingGo.GetComponentInChildren<GeneralSettings>();
            ModelTracker = vlTrackingGo.GetComponentInChildren<ModelTracker>();
            _vlTracking = vlTrackingGo;
            return true;
        }

        public void AddTrackingModelComponent(TrackingReferenceDescription description)
        {
            // EnsureComponent lets a repeated call for the same reference reuse its component, and
            // the Contains check keeps one list entry.
            var trackingModelComp = description.TrackingReferenceGo.EnsureComponent<TrackingModel>();

            if (!TrackingModels.Contains(trackingModelComp))
            {
                TrackingModels.Add(trackingModelComp);
            }

            // The root is the helper parent, the same object AresXrTracker moves as content.
            trackingModelComp.rootTransform = description.TrackingRootGoHelperParent;
            trackingModelComp.SetUseModelForTracking(true);
            trackingModelComp.UpdateModelProperties(true);
        }

        public void RemoveTrackingModelComponents()
        {
            for (int i = 0; i < TrackingModels.Count; ++i)
            {
                TrackingModel trackingModelComp = TrackingModels[i].GetComponent<TrackingModel>();
                if (trackingModelComp)
                {
                    // Uses deferred Destroy, unlike the immediate destruction in Deinitialize.
                    Object.Destroy(trackingModelComp);
                }
            }
            TrackingModels.Clear();
        }

        public Vector3 GetCenterOfTrackingReference(TrackingReferenceDescription description)
        {
            // The two listed device models use the manipulation pivot, and every other device uses
            // the center of geometry. This requires a matching platform definition.
            if (_currentPlatform.DeviceModel == DeviceModel.HoloLens2_L || _currentPlatform.DeviceModel == DeviceModel.LenovoThinkReality_A3)
            {
                return description.TrackingRefManipulationInfo.Pivot;
            }
            else
            {
                return description.TrackingRefManipulationInfo.CenterOfGeometry();
            }
        }

        /// <summary>
        /// Destroys the whole GameObject that owns the component, not just the component.
        /// </summary>
        private void EnforceGameObjectDestroy<T>(ref T unityObject, bool immediate = true) where T : Component
        {
            if (unityObject)
            {
                var go = unityObject.gameObject;
                this.EnforceDestroy(ref go, immediate);
            }

            unityObject = null;
        }

        private void EnforceDestroy<T>(ref T unityObject, bool immediate = true) where T : Object
        {
            if (unityObject)
            {
                if (immediate)
                {
                    Object.DestroyImmediate(unityObject);
                }
                else
                {
                    Object.Destroy(unityObject);
                }
            }

            unityObject = null;
        }
    }

    /// <summary>
    /// One entry of the serialized platform list: a device model flag and the prefab holding its
    /// tracking setup.
    /// </summary>
    [System.Serializable]
    internal class IsarTrackingPlatformDefinition
    {
        [SerializeField] private DeviceModel deviceModel;
        public DeviceModel DeviceModel => deviceModel;
        [SerializeField] private GameObject _prefabContainer;
        public GameObject PrefabContainer => _prefabContainer;
    }
}
