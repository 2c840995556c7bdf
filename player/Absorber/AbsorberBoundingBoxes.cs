using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components;
using _Absorber.MRTK2App.Interactables.Utility;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// What makes a locatable whose blueprint allows it grabbable in the XR client: the "BoundingBoxComponent" resource
    /// (its box prefab, with blank materials) and, on AbsorberMain's factory, 015's MRTK object-manipulator set-up.
    /// </summary>
    internal static class AbsorberBoundingBoxes
    {
        public static void Register()
        {
            var prefab = Engine.CreatePrefab("LocatableBoundingBox");
            AddBox(prefab);
            // Its Awake fills the box pool from the prefab.
            Resources.Register("BoundingBoxComponent",
                Engine.CreateAsset<BoundingBoxComponent>("BoundingBoxComponent", asset => AbsorberScenes.Set(asset, "boundingBoxPrefab", prefab)));
        }

        public static void AddToMain() =>
            AbsorberScenes.Set(Object.FindFirstObjectByType<MapLocatableFactory>(), "_objectManipulatorInjection", new ObjectManipulatorComponent());

        /// <summary>A bounding box: its outline, drawn with the hover, grab and UI-hover materials.</summary>
        public static LocatableBoundingBox AddBox(GameObject go)
        {
            var box = go.AddComponent<LocatableBoundingBox>();
            var outline = AbsorberScenes.Child(go, "Outline");
            AbsorberScenes.Set(box, "boundingBox", outline);
            AbsorberScenes.Set(box, "meshRenderer", outline.AddComponent<MeshRenderer>());
            foreach (var material in new[] { "materialHover", "materialGrab", "materialUIHover" })
                AbsorberScenes.Set(box, material, new Material(Shader.Find("Standard")) { name = material });
            return box;
        }
    }
}
