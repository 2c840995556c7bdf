// Stand-in for Unity USD's Unity.Formats.USD.SceneImporter (USD importer package): builds GameObjects from a scene; a scene only exists with the native USD library, so nothing is built.
using System;
using System.Collections;
using UnityEngine;
using USD.NET;

namespace Unity.Formats.USD
{
    public static class SceneImporter
    {
        public static IEnumerator ImportUsdCoroutine(GameObject goRoot, Scene scene, PrimMap primMap, SceneImportOptions importOptions)
        {
            if (scene == null) throw new ArgumentNullException(nameof(scene));
            yield break;
        }

        public static IEnumerator BuildScene(Scene scene, GameObject root, SceneImportOptions importOptions, PrimMap primMap, bool composingSubtree)
        {
            if (scene == null) throw new ArgumentNullException(nameof(scene));
            yield break;
        }
    }
}
