using System.Collections.Generic;
using CalriNia.ARES.Systems.SceneManagement;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The space prefab (035 SceneMonoInstaller's AresSpacePrefab, which the scene builder instantiates under the app world) as its
    /// art holds it: the space's roots, named as the space tree's elements are (the app world service finds the model, measurement,
    /// annotation and hand-capture roots by these names); cross sections and multimedia players hang under the space tools.
    /// </summary>
    public static class SpaceScene
    {
        public static void Build(IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
            {
                if (!(installer is SceneMonoInstaller scene)) continue;
                var space = scene.AresSpacePrefab;
                Transform Root(string name) => SceneTools.Child(name, space.gameObject).transform;
                space.SpaceToolsRoot = space.CrossSectionRoot = space.MultimediaRoot = Root("Space Tools");
                space.ImportedObjectsRoot = Root("Space Objects");
                space.MeasurementsRoot = Root("Measurements");
                space.AnnotationRoot = Root("Annotations");
                space.HandSnapshotRoot = Root("Hand Captures");
            }
        }
    }
}
