/*
 * Records the layer of every object under this root when it wakes. After Init receives import
 * data, it waits until none of those objects sits on the import layer, then writes the recorded
 * layers back and empties the record. The same file holds QrTransformationPoseHandler, which
 * stores a root transform and a pose. It moves the root's top-level children by that pose or its
 * inverse while the root itself keeps its pose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.Assembly.Core
{
  public class AssemblyRoot : MonoBehaviour
  {
    /// <summary>
    /// Objects found on this layer at Awake are logged as errors, and while any recorded object is
    /// on it the restore in ReapplyLayersAsync keeps waiting.
    /// </summary>
    public const int CALRINIA_SPACE_IMPORT_LAYER = 13;

    [field: SerializeField]
    public AssemblyImportData AssemblyImportData { get; private set; }

    /// <summary>
    /// False when no import data is set; true only when the data itself reports IsInitialized.
    /// </summary>
    public bool IsInitialized => AssemblyImportData is { IsInitialized: true };

    [field: SerializeField]
    public QrTransformationPoseHandler TransformationPoseHandler { get; private set; }

    /// <summary>
    /// Filled once in Awake, read by ReapplyLayersAsync and emptied by ApplyLayers, so a later Init
    /// finds it empty and only logs the "No given layers" warning.
    /// </summary>
    public Dictionary<GameObject, int> _initialLayersPerGameObject = new Dictionary<GameObject, int>();

    private void Awake()
    {
      _initialLayersPerGameObject = BackupInitialLayers(transform);
    }

    public void Init(AssemblyImportData assemblyData)
    {
      AssemblyImportData = assemblyData;

      ReapplyLayersAsync();
    }

    private async void ReapplyLayersAsync()
    {
      await UniTask.DelayFrame(5);
      // Polls each frame; destroyed objects are ignored, but a recorded object that stays on the
      // import layer keeps this wait from finishing.
      await UniTask.WaitUntil(() => !_initialLayersPerGameObject.Any(firstKvp =>
        firstKvp.Key != null
        && firstKvp.Key.layer == CALRINIA_SPACE_IMPORT_LAYER
      ));
      ApplyLayers(ref _initialLayersPerGameObject);
    }

    private static Dictionary<GameObject, int> BackupInitialLayers(Transform root)
    {
      // - Get All GameObjects
      var transforms = root.GetComponentsInChildren<Transform>(true);
      var allGameObjects = transforms.Select(x => x.gameObject);

      var initialLayersPerGameObject = new Dictionary<GameObject, int>();


      // - Cache their Layer
      foreach (var gameObject in allGameObjects)
      {
        // GetComponentsInChildren with true includes the root and inactive children, each
        // transform once, so Add never meets a duplicate key.
        initialLayersPerGameObject.Add(gameObject, gameObject.layer);

        if (gameObject.layer == CALRINIA_SPACE_IMPORT_LAYER)
        {
          Debug.LogError("The Object is on in Calrinia Space`s Import Layer - this will " +
                         "effectively block the re-application of the remaining initial layers..", gameObject);
        }
      }

      return initialLayersPerGameObject;
    }

    private static void ApplyLayers(ref Dictionary<GameObject, int> layersPerGameObject)
    {
      if (!layersPerGameObject.Any())
      {
        Debug.LogWarning("No given layers to Apply..");
        return;
      }

      foreach (var keyValuePair in layersPerGameObject)
      {
        var layerId = keyValuePair.Value;
        var targetGameObject = keyValuePair.Key;

        // Skips objects destroyed since Awake and objects already on their recorded layer, so only
        // real changes are logged and applied.
        if (targetGameObject == null || targetGameObject.layer == layerId)
          continue;


        var currentLayerName = LayerMask.LayerToName(targetGameObject.layer);
        // LayerToName gives an empty string for unnamed layers, so the layer number is shown
        // instead.
        var currentLayerDisplayString = string.IsNullOrEmpty(currentLayerName)
          ? targetGameObject.layer.ToString()
          : currentLayerName;


        var backupLayerName = LayerMask.LayerToName(layerId);
        var backupLayerDisplayString = string.IsNullOrEmpty(backupLayerName)
          ? layerId.ToString()
          : backupLayerName;

        Debug.Log($"Re-applying proper layer from layer <i>\"{currentLayerDisplayString}\"</i> to " +
                  $"<i>\"{backupLayerDisplayString}\"</i> to GameObject <i>\"{targetGameObject.name}\"</i>..",
          targetGameObject);

        targetGameObject.layer = layerId;
      }

      // Clearing makes the restore one-shot for this backup.
      layersPerGameObject.Clear();
    }
  }

  [Serializable]
  public class QrTransformationPoseHandler
  {
    /// <summary>
    /// Both the default pose and MixedRealityPose.ZeroIdentity count as having no pose.
    /// </summary>
    public bool HasTransformationPose =>
      TransformationPose != default && TransformationPose != MixedRealityPose.ZeroIdentity;

    [field: SerializeField, Tooltip("The Pose used to align to the QR Code")]
    public MixedRealityPose TransformationPose { get; private set; }

    [field: SerializeField]
    public bool IsTransformationApplied { get; internal set; }

    public bool HasTransform => Transform != null;

    [field: SerializeField, HideInInspector, Required]
    public Transform Transform { get; private set; }


    public QrTransformationPoseHandler(Transform rootTransform, MixedRealityPose transformationPose)
    {
      Transform = rootTransform;
      TransformationPose = transformationPose;

      IsTransformationApplied = false;
    }

    public void AlignToTransformation(bool inverse, bool doResetTransform = false)
    {
      if (Transform != null
          && Transform.childCount > 0)
      {
        var children = Transform.GetTopLevelChildren();
        // Set before aligning: a forward alignment marks the pose as applied, an inverse one marks
        // it as removed.
        IsTransformationApplied = !inverse;

        var initialRootPose = Transform.GetPoseFromTransform();

        // The root is reset first so the children are moved by the pose in the root's reset space;
        // its saved pose is put back afterwards unless doResetTransform is true.
        Transform.ResetTransform();

        var inversePose = inverse ? TransformationPose.Inverse() : TransformationPose;

        children.AlignChildren(inversePose);

        if (!doResetTransform)
          Transform.ApplyPoseToTransform(initialRootPose);
      }
      else
      {
        Debug.LogError("No Transform available to align its Children to the Transformation Pose..");
      }
    }

    /// <summary>
    /// Passing the applied flag as inverse toggles: when applied, the inverse pose undoes it and
    /// the flag becomes false; when not applied, the pose is applied and the flag becomes true.
    /// </summary>
    private void ToggleTransformationPoseAlignment() => AlignToTransformation(IsTransformationApplied);
  }
}
