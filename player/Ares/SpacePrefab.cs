using System.Collections.Generic;
using CalriNia.ARES.Systems.SceneManagement;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The space prefab that 035 SceneMonoInstaller's AresSpace factory instantiates for each space: its roots, named as the
    /// space's hierarchy tree names its nodes (the imported models under "Space Objects", the space's tools under "Space Tools"
    /// with their measurements, annotations and hand captures; cross sections and multimedia players are space tools too).
    /// </summary>
    public static class SpacePrefab
    {
        public static void Build(IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
            {
                if (!(installer is SceneMonoInstaller scene) || scene.AresSpacePrefab == null) continue;
                var space = scene.AresSpacePrefab;
                space.ImportedObjectsRoot = Child("Space Objects", space.transform);
                space.SpaceToolsRoot = Child("Space Tools", space.transform);
                space.MeasurementsRoot = Child("Measurements", space.SpaceToolsRoot);
                space.AnnotationRoot = Child("Annotations", space.SpaceToolsRoot);
                space.HandSnapshotRoot = Child("Hand Captures", space.SpaceToolsRoot);
                space.CrossSectionRoot = space.SpaceToolsRoot;
                space.MultimediaRoot = space.SpaceToolsRoot;
            }
        }

        static Transform Child(string name, Transform parent)
        {
            var child = new GameObject(name).transform;
            child.SetParent(parent, false);
            return child;
        }
    }
}
