/*
 * Runs a USD file import as a Unity coroutine. It stops early if the import is canceled, reports
 * failure through the import's callback if USD cannot start or the file cannot open, and otherwise
 * hands the opened scene to the scene builder.
 */
using System;
using System.Collections;
using Unity.Formats.USD;
using UnityEngine;
using USD.NET;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities.UnityEngineUtils;
using static CalriNia.Services.CADImportService.USD.InputImport;

public class UsdAssetExtension : UsdAsset
{
    public IEnumerator ImportUsdAsCoroutine(ImportArgs args)
    {
        // Cancellation is checked only here, before any work starts.
        if (args.IsCanceled())
        {
            yield break;
        }
        
        
        // Each failure path sets the state text and invokes the failure callback; it does not
        // throw.
        if (!InitUsd.Initialize())
        {
            Debug.LogException(new Exception("Failed to initialize USD"));
            args.FileImportEventArgs.CurrentInternalStateIdentifier = "Loading failed";
            args.ImportFailedCallback?.Invoke(args.FileImportEventArgs);
            yield break;
        }

        Debug.Log("Open USD Scene File " + args.FileImportEventArgs.File.FullSystemPath);
        var scene = Scene.Open(args.FileImportEventArgs.File.FullSystemPath);

        if (scene == null)
        {
            Debug.LogException(new Exception("Failed to open: " + args.FileImportEventArgs.File.FullSystemPath));
            args.FileImportEventArgs.CurrentInternalStateIdentifier = "Loading failed";
            args.ImportFailedCallback?.Invoke(args.FileImportEventArgs);
            yield break;
        }
        
        // Samples the scene at time zero, with linear interpolation only when the import options
        // request it.
        scene.Time = 0;
        scene.SetInterpolation(args.ImportOptions.interpolate
            ? Scene.InterpolationMode.Linear
            : Scene.InterpolationMode.None);

        Debug.Log("Start Build USD Scene File " + args.FileImportEventArgs.File.FullSystemPath);
        // Yielding the builder's enumerator lets the coroutine runner step through the scene
        // build, which attaches to the import root and fills the prim map.
        yield return SceneImporter.BuildScene(scene, args.ImportRoot.gameObject, args.ImportOptions, args.PrimMap, true);
    }
}
