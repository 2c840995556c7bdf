using System;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The marker tracking's scan feedback: the image tracking's and the QR code reader's GUI profiles name the tracking progress
    /// visualizer prefab placed on a found marker (035 TrackingProgressVisualizer with its collider, the scanning animator and
    /// clip - 2.8 s, played in the visualizer's 1.4 s - and its sound; no art).
    /// </summary>
    public static class TrackingScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            GuiScene.Profile<ImageTrackingGUIProfile>(sceneComponent(typeof(ImageTrackingHandler))).TrackingProgressVisualizer = ProgressVisualizer();
            GuiScene.Profile<QRCodeReaderGUIProfile>(sceneComponent(typeof(QRCodeReaderHandler))).TrackingProgressVisualizer = ProgressVisualizer();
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
