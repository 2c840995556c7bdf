/*
 * Drives one USD import as a sequence of Unity coroutines that stops quietly whenever IsCanceled
 * returns true. Import waits until the args leave the Started state and opens the stage on a
 * worker thread through GetSceneAsync. ImportSceneAsGameObject then creates the root object and
 * runs the Unity USD scene importer under it. OnRootImported reparents that root, runs a
 * UsdAssetExtension step when the root has one, closes the scene and invokes the completion
 * callback. All steps pass data through one ImportArgs, which they fill in as they go.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities;
using pxr;
using UnityEngine;
using UnityEngine.Networking;
using USD.NET;
using Debug = UnityEngine.Debug;

namespace CalriNia.Services.CADImportService.USD
{
    public static class InputImport
    {
        /// <summary>
        /// The constructor supplies parent, callbacks, cancel check and options; Scene and
        /// ImportRoot are set by later steps, and ImportOptions may be replaced.
        /// </summary>
        public class ImportArgs
        {
            public readonly Transform TargetSceneRoot;
            public readonly Action<FileImportEventArgs> ImportCompleteCallback;
            public readonly Action<FileImportEventArgs> ImportProcessCallback;
            public readonly Action<FileImportEventArgs> ImportFailedCallback;

            public readonly Func<bool> IsCanceled;
            public readonly FileImportEventArgs FileImportEventArgs;

            public readonly Unity.Formats.USD.PrimMap PrimMap = new Unity.Formats.USD.PrimMap();

            public Scene Scene;
            public Unity.Formats.USD.SceneImportOptions ImportOptions;
            public Transform ImportRoot;

            public ImportArgs(Transform parent, Action<FileImportEventArgs> importCompleteCallback,
                Action<FileImportEventArgs> importProcessCallback,
                Action<FileImportEventArgs> importFailedCallback, FileImportEventArgs args, Func<bool> isCanceled,
                Unity.Formats.USD.SceneImportOptions importOptions)
            {
                TargetSceneRoot = parent;
                ImportCompleteCallback = importCompleteCallback;
                ImportProcessCallback = importProcessCallback;
                ImportFailedCallback = importFailedCallback;
                FileImportEventArgs = args;
                IsCanceled = isCanceled;
                ImportOptions = importOptions;
            }
        }

        public static IEnumerator Import(ImportArgs args)
        {
            if (args.IsCanceled()) yield break;

            // Each frame spent waiting is also a cancellation point.
            while (args.FileImportEventArgs.State == CustomImportState.Started)
            {
                if (args.IsCanceled()) yield break;
                yield return null;
            }

            args.FileImportEventArgs.CurrentInternalStateIdentifier = "Preparing to import scene as GameObject";
            args.ImportProcessCallback?.Invoke(args.FileImportEventArgs);

            var getSceneTask = GetSceneAsync(args);
            yield return new WaitUntil(() => getSceneTask.IsCompleted);

            if (args.IsCanceled())
                yield break;

            // GetSceneAsync reports a failed open itself and returns normally, so Scene is null
            // with an unfaulted task and nothing more is reported; only an exception escaping
            // GetSceneAsync, such as one from InitUsd.Initialize, triggers the failure callback
            // here.
            if (args.Scene == null)
            {
                if (getSceneTask.IsFaulted)
                    args.ImportFailedCallback(args.FileImportEventArgs);
                yield break;
            }

            yield return ImportSceneAsGameObject(args);

            if (args.IsCanceled())
                yield break;

            // Unity's bool conversion is false for a missing or destroyed root, so failure is
            // reported here.
            if (!(bool)args.ImportRoot)
            {
                args.ImportFailedCallback(args.FileImportEventArgs);
                yield break;
            }

            yield return OnRootImported(args);
        }

        private static IEnumerator OnRootImported(ImportArgs args)
        {
            if (args.IsCanceled())
                yield break;

            // Passing false keeps the root's local position, rotation and scale under the new
            // parent.
            args.ImportRoot.transform.SetParent(args.TargetSceneRoot, false);
            
            // The options used for the scene import are discarded here for a new default instance.
            args.ImportOptions = new Unity.Formats.USD.SceneImportOptions();
            if (args.FileImportEventArgs.CurrentInternalStateIdentifier !=
                "Loading complete")
            {
                args.FileImportEventArgs.CurrentInternalStateIdentifier =
                    "Preparing to import usd as coroutine";
                args.ImportProcessCallback?.Invoke(args.FileImportEventArgs);
                var usdAssetExtension = args.ImportRoot.GetComponent<UsdAssetExtension>();
                // Without a UsdAssetExtension on the root, the import completes right after
                // reparenting.
                if (usdAssetExtension)
                {
                    yield return usdAssetExtension.ImportUsdAsCoroutine(args);
                }

                if (args.IsCanceled())
                    yield break;
            }

            args.FileImportEventArgs.CurrentInternalStateIdentifier = "Loading complete";

            // Closed before the completion callback, so handlers cannot rely on the USD scene
            // being open.
            args.Scene.Close();
            args.ImportCompleteCallback?.Invoke(args.FileImportEventArgs);
        }

        private static async Task GetSceneAsync(ImportArgs args)
        {
            Scene scene = null;


            Unity.Formats.USD.InitUsd.Initialize();
            var filePath = args.FileImportEventArgs.File.FullSystemPath;
            // For example, C:\Parts\My%20Arm.usd becomes C:/Parts/My Arm.usd before the stage is
            // opened.
            filePath = filePath.Replace("\\", "/");
            filePath = UnityWebRequest.UnEscapeURL(filePath);
            Debug.Log("USD: Import " + filePath);
            // Opened on a worker thread with every payload loaded; any exception from the open
            // becomes a null scene.
            scene = await Task.Run(() =>
            {
                try
                {
                    return Scene.Open(UsdStage.Open(filePath, UsdStage.InitialLoadSet.LoadAll));
                }
                catch (Exception e)
                {
                    Debug.LogError("USD: UsdStage Open failed " + e.Message);
                    return null;
                }
            });

            if (scene == null)
            {
                Debug.LogError("USD: failed in check UsdStage.IsSupportedFile");
                args.FileImportEventArgs.CurrentInternalStateIdentifier = "Loading failed";
                // A canceled import has already been reported and its slot freed.
                if (!args.IsCanceled()) args.ImportFailedCallback?.Invoke(args.FileImportEventArgs);
                return;
            }

            args.Scene = scene;
        }

        public static IEnumerator ImportSceneAsGameObject(ImportArgs args)
        {
            if (args.IsCanceled())
                yield break;

            string path = args.Scene.FilePath;
            args.Scene.Time = 1;

            // Defaults apply only when no options were given: slow-and-safe handedness conversion,
            // display colours as materials, and the root chosen by GetDefaultRoot.
            if (args.ImportOptions == null)
            {
                args.ImportOptions = new Unity.Formats.USD.SceneImportOptions
                {
                    changeHandedness = Unity.Formats.USD.BasisTransformation.SlowAndSafe,
                    materialImportMode = Unity.Formats.USD.MaterialImportMode.ImportDisplayColor,
                    usdRootPath = GetDefaultRoot(args.Scene),
                };
            }

            // The layer comes from the static variable set in USDImporter.Initialize.
            var go = new GameObject(GetObjectName(args.ImportOptions.usdRootPath, path))
            {
                layer = (int)Unity.Formats.USD.USDImporterVariables.UnityLayer
            };

            args.FileImportEventArgs.AddRelatedGameObject(go);
            // This object becomes the import's only entry in RootGameObjects and is also kept as
            // ImportRoot for the later steps.
            args.FileImportEventArgs.SetRootGameObjects(new[] { go });

            args.ImportRoot = go.transform;

            yield return UsdToGameObject(args);
        }

        private static SdfPath GetDefaultRoot(Scene scene)
        {
            // A stage whose only top-level prim is /Assembly imports from /Assembly; with zero or
            // several top-level prims, from the absolute root.
            var children = scene.Stage.GetPseudoRoot().GetChildren().ToList();

            if (children.Count == 1)
                // Prefer to add objects to top-level HydraRoot objects ('usdRootPath' is not default root "/").
                return children[0].GetPath();

            return SdfPath.AbsoluteRootPath();
        }

        private static string GetObjectName(SdfPath rootPrimName, string path)
        {
            // Falls back to the file name without extension, made a valid identifier, when the
            // root prim's name is not one.
            if (!UsdCs.TfIsValidIdentifier(rootPrimName.GetName())) return GetObjectName(path);

            return rootPrimName.GetName();
        }

        private static string GetObjectName(string path)
        {
            return IntrinsicTypeConverter.MakeValidIdentifier(Path.GetFileNameWithoutExtension(path));
        }
        
        public static IEnumerator UsdToGameObject(ImportArgs args)
        {
            if (args.IsCanceled())
                yield break;

            // The PrimMap held in ImportArgs is passed through, so it is shared with the rest of
            // this import.
            yield return Unity.Formats.USD.SceneImporter.ImportUsdCoroutine(args.ImportRoot.gameObject, args.Scene,
                args.PrimMap, args.ImportOptions);
        }
    }
}
