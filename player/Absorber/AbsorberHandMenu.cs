using System.Collections.Generic;
using _Absorber.MRTK2App.Interactables.Utility;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's palm-up hand menu (015): the dominant-hand manager, and the menu that a palm constraint on the tracked
    /// hand hands to HandRotationTracker. The menu shows while a palm is turned up to 60 degrees (within 30); each of its
    /// entries opens or closes one of the XR menus; the settings menu shows while the advance gesture is held.
    /// </summary>
    internal static class AbsorberHandMenu
    {
        public static void AddToMain(GameObject settings, params (string entry, GameObject menu)[] menus)
        {
            AbsorberScenes.SceneObject("GodHandManager", typeof(GodHandManager));

            var root = new GameObject("HandMenu");
            root.SetActive(false);
            var handler = root.AddComponent<SolverHandler>();
            AbsorberScenes.Set(handler, "trackedTargetType", TrackedObjectType.HandJoint);
            var palmUp = root.AddComponent<HandConstraintPalmUp>();
            var tracker = root.AddComponent<HandRotationTracker>();
            var content = AbsorberScenes.Child(root, "Content");
            // Placed for the left hand; the tracker mirrors it for the right.
            content.transform.localPosition = new Vector3(0.1f, 0f, 0f);
            foreach (var (entry, menu) in menus)
            {
                menu.SetActive(false);
                AbsorberXrButtons.Plain(content, entry, () => menu.SetActive(!menu.activeSelf));
            }
            content.SetActive(false);
            settings.SetActive(false);
            AbsorberScenes.Set(tracker, "handler", handler);
            AbsorberScenes.Set(tracker, "godModeContent", content);
            AbsorberScenes.Set(tracker, "settings", settings);
            AbsorberScenes.Set(tracker, "subMenus", new List<GameObject> { content });
            AbsorberScenes.Set(tracker, "xActivationRotation", 60f);
            AbsorberScenes.Set(tracker, "handedness", Handedness.Both);
            palmUp.OnFirstHandDetected.AddListener(tracker.OnFirstHandDetected);
            palmUp.OnLastHandLost.AddListener(tracker.OnLastHandDetected);
            root.SetActive(true);
        }
    }
}
