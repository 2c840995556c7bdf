using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The marker tracking's scan feedback: the image tracking's and the QR code reader's GUI profiles name the tracking progress
    /// visualizer prefab placed on a found marker (035 TrackingProgressVisualizer with its collider, the scanning animator and
    /// clip - 2.8 s, played in the visualizer's 1.4 s - and its sound; no art), the image tracking's also the reticule shown
    /// while it scans; VisionLib's local storage folder (its licence file and auto-init folder) is the persistent data folder,
    /// and the model tracking's default settings hold one profile (the parameters' defaults), the current one.
    /// </summary>
    public static class TrackingScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var imageTracking = GuiScene.Profile<ImageTrackingGUIProfile>(sceneComponent(typeof(ImageTrackingHandler)));
            imageTracking.TrackingProgressVisualizer = ProgressVisualizer();
            imageTracking.ImageTrackingGUIRetucule = Reticule();
            GuiScene.Profile<QRCodeReaderGUIProfile>(sceneComponent(typeof(QRCodeReaderHandler))).TrackingProgressVisualizer = ProgressVisualizer();
            var localStorage = new VisionLibPathCalriNiaPathBundleDefinition { VisionLibDirectory = VisionLibDirectoryType.LOCAL_STORAGE_DIR };
            localStorage.TargetPath.DefaultStorageLocation = CalriNia.VeldeLin.Definitions.FileIOService.DefaultPath.PersistentData;
            var settings = SerializedData.Get(sceneComponent(typeof(VisionLibModelTrackingMediator)), "_settingComponents");
            ((List<VisionLibPathCalriNiaPathBundleDefinition>)SerializedData.Get(settings, "_wrappingBundleDefinitions")).Add(localStorage);
            var defaults = (TrackingSettings)SerializedData.Get(sceneComponent(typeof(ModelTrackingMediator)), "_defaultSettings");
            var profile = SerializedData.Set(new TrackingProfile(), "_identifier", "Default");
            SerializedData.Set(profile, "_basicParameters", ScriptableObject.CreateInstance<TrackingParameters>());
            ((List<TrackingProfile>)SerializedData.Get(defaults, "_trackingProfiles")).Add(profile);
            defaults.CurrentProfileKey = "Default";
        }

        /// <summary>The scan's reticule: 035's ImageTrackingGUIReticule with its prompt text; a double tap cancels the scan.</summary>
        static GameObject Reticule()
        {
            var prefab = GuiPrefabs.Prefab("ImageTrackingGUIReticule", typeof(ImageTrackingGUIReticule));
            prefab.GetComponent<ImageTrackingGUIReticule>().NumberOfTaps = 2;
            return prefab;
        }

        static GameObject ProgressVisualizer()
        {
            var prefab = Engine.CreatePrefab("TrackingProgressVisualizer");
            prefab.AddComponent<BoxCollider>();
            prefab.AddComponent<AudioSource>();
            var visualizer = prefab.AddComponent<TrackingProgressVisualizer>();
            SerializedData.Set(visualizer, "_animator", prefab.AddComponent<Animator>());
            SerializedData.Set(visualizer, "_animationClip", new AnimationClip { name = "Scanning", length = 2.8f });
            return prefab;
        }
    }
}
