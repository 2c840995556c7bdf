/*
 * Spawns modular step prefabs for authoring once at least one part is attached. Awake hooks the
 * static part attach and detach events and the assembly switch. Initialize caches the new
 * assembly's attachment and modular system managers. VerifyRemainingAttachables recomputes
 * CanPlaceModularSteps, remembers the last attached part and raises SpawningAvailabilityChanged.
 * Each Create method instantiates a prefab, poses its Step with the last attached part as anchor
 * and hands it to the modular system manager. The media and kinematic variants first wait for a
 * last attached part, and the kinematic variant also resets moved kinematic objects to their saved
 * pose.
 */
using System;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.StepVariants;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Core
{
  public class ModularSystemStepSpawner : MonoBehaviour
  {
    #region Inspector Properties

    /// <summary>
    /// Recomputed on every verification outside training mode: true while the attachment manager
    /// reports at least one attached part.
    /// </summary>
    [OdinSerialize]
    public bool CanPlaceModularSteps { get; private set; }

    #endregion Inspector Properties

    #region Backing Fields

    [SerializeField]
    [Header("Admin Mode Prefabs:"), Sirenix.OdinInspector.Required]
    private SnapSpot _snapSpotPrefab;

    [SerializeField, Sirenix.OdinInspector.Required]
    private VisualCheck _visualCheckPrefab;

    [SerializeField, Sirenix.OdinInspector.Required]
    private ScanSpot _scanCodePrefab;

    [SerializeField, Sirenix.OdinInspector.Required]
    private WipeArea _wipePrefab;

    [SerializeField, Sirenix.OdinInspector.Required]
    private MediaInfo _mediaInfoPrefab;

    [SerializeField, Sirenix.OdinInspector.Required]
    private KinematicInteraction _kinematicInteractionPrefab;

    /// <summary>
    /// Anchor passed to every spawned step; the media and kinematic spawns wait until it is set.
    /// </summary>
    [SerializeField, Space,]
    private Attachable _lastAttachedAttachable;

    #endregion Backing Fields

    #region Events

    /// <summary>
    /// Raised after each verification outside training mode with the current value, even when that
    /// value did not change.
    /// </summary>
    public event Action<bool> SpawningAvailabilityChanged;

    private AttachmentManager _attachmentManager;
    private ModularSystemManager _modularSystemManager;

    #endregion Events

    private void Awake()
    {
      // Attaching and detaching both re-run the verification with the sending manager and the
      // affected part.
      AttachmentManager.AnyPartAttached += VerifyRemainingAttachables;
      AttachmentManager.AnyPartDetached += VerifyRemainingAttachables;

      AppManager.CurrentAssemblySwitched += Initialize;
    }

    private void Initialize(AppManager.AssemblyImportArgs assemblyImportArgs)
    {
      _attachmentManager = assemblyImportArgs.AssemblyImportData.AttachmentManager;
      _modularSystemManager = assemblyImportArgs.AssemblyImportData.ModularSystemManager;

      // Runs the verification once for the newly switched assembly, using its manager's
      // CurrentAttachable as the part.
      VerifyRemainingAttachables(_attachmentManager, _attachmentManager.CurrentAttachable);
    }

    private void VerifyRemainingAttachables(AttachmentManager attachmentManager, Attachable attachable)
    {
      // In training mode nothing is recomputed and no event is raised, so the previous value
      // stays.
      if (AppManager.CurrentAppMode == AppMode.Training)
        return;
      // If this script's References somehow get messed up, correct the references to the CurrentAssemblyData
      if (_attachmentManager != null && attachmentManager != null && !ReferenceEquals(_attachmentManager, attachmentManager))
      {
        // Only when both managers are set and differ are the cached references replaced with those
        // of AppManager.CurrentAssemblyData.
        _attachmentManager = AppManager.CurrentAssemblyData.AttachmentManager;
        _modularSystemManager = AppManager.CurrentAssemblyData.ModularSystemManager;
      }

      CanPlaceModularSteps = _attachmentManager.AttachedCount > 0;

      if (CanPlaceModularSteps && attachable != null)
      {
        // On a detach the passed part is no longer attached, so the manager's CurrentAttachable is
        // taken instead; with no attached parts the previous anchor is left as it is.
        _lastAttachedAttachable = attachable.IsAttached ? attachable : _attachmentManager.CurrentAttachable;
      }

      OnSpawningAvailabilityChanged(CanPlaceModularSteps);
    }

    [ContextMenu("Snap Spot Step")]
    internal void CreateNewSnapObject()
    {
      // Unlike the other steps, the snap spot faces the camera's forward direction turned a
      // further 90 degrees about Y.
      var modularStep = Instantiate(_snapSpotPrefab).GetComponent<Step>();

      // no need to await this, setting the spawn pose initializes the step manually if it has no AttachedAttachable
      modularStep.SetSpawnPoseAsync(CalculateSpawnPosition(),
        Quaternion.LookRotation(CameraCache.Main.transform.forward) * Quaternion.Euler(0, 90, 0),
        _lastAttachedAttachable);

      AddNewStep(modularStep);
    }

    [ContextMenu("Visual Check Step")]
    internal void CreateNewVisualCheckObject()
    {
      var modularStep = Instantiate(_visualCheckPrefab).GetComponent<Step>();
      modularStep.SetSpawnPoseAsync(CalculateSpawnPosition(),
        Quaternion.LookRotation(CameraCache.Main.transform.forward),
        _lastAttachedAttachable);

      AddNewStep(modularStep);
    }

    [ContextMenu("Code Scan Step")]
    internal void CreateNewScannableCodeObject()
    {
      var modularStep = Instantiate(_scanCodePrefab).GetComponent<Step>();
      modularStep.SetSpawnPoseAsync(CalculateSpawnPosition(),
        Quaternion.LookRotation(CameraCache.Main.transform.forward),
        _lastAttachedAttachable);

      AddNewStep(modularStep);
    }

    [ContextMenu("Wipe Area Step")]
    internal void CreateNewWipeObject()
    {
      var modularStep = Instantiate(_wipePrefab).GetComponent<Step>();
      modularStep.SetSpawnPoseAsync(CalculateSpawnPosition(),
        Quaternion.LookRotation(CameraCache.Main.transform.forward),
        _lastAttachedAttachable);

      AddNewStep(modularStep);
    }

    [ContextMenu("Media Step")]
    internal async void CreateNewMediaObjectAsync()
    {
      var modularStep = Instantiate(_mediaInfoPrefab).GetComponent<Step>();

      // The prefab is already instantiated at this point; if no part has been attached yet, this
      // waits until one is.
      await UniTask.WaitUntil(() => _lastAttachedAttachable != null);

      var transform = _lastAttachedAttachable.transform;

      // Media steps take the anchor part's own position and rotation instead of a spot in front of
      // the camera.
      modularStep.SetSpawnPoseAsync(transform.position, transform.rotation, _lastAttachedAttachable);

      AddNewStep(modularStep);

      // Waits until the step is initialized or destroyed; the method is async void, so callers
      // cannot await this.
      await UniTask.WaitUntil(() => modularStep == null || modularStep.IsInitialized);
    }

    [ContextMenu("Kinematic Object Step")]
    internal async void CreateNewKinematicInteractionObjectAsync()
    {
      var modularStep = Instantiate(_kinematicInteractionPrefab).GetComponent<Step>();

      await UniTask.WaitUntil(() => _lastAttachedAttachable != null);

      try
      {
        // Sync Kinematic objects to the last saved pose, so that in case they were
        //  moved manually at some point, the spawned objects directly match the save
        var kinematicObjects = AppManager.CurrentAssemblyData.AssemblyConfigInfo.KinematicObjects;

        var uniTasksList = new System.Collections.Generic.List<UniTask>();
        var isAnyNotInLastSerializedPose = false;

        foreach (var kinematicObject in kinematicObjects)
        {
          // Only objects away from their serialized pose get a task, so the toast and the wait
          // happen only when something must move.
          if (!kinematicObject.IsInLastSerializedPose)
          {
            isAnyNotInLastSerializedPose = true;
            uniTasksList.Add(kinematicObject.SetPoseByCurrentIndexAsync(kinematicObject.SerializedPoseIndex));
          }
        }

        if (isAnyNotInLastSerializedPose)
        {
          // The toast is not awaited.
          AppManager.Instance.ShowToastAsync("Syncing Kinematic Objects to saved state");
          Debug.LogWarning("<i>Awaiting Kinematic Objects Sync, as some were manually interacted with "
                           + "before and have currently a not serialized Pose..</i>");

          await UniTask.WhenAll(uniTasksList);
        }
      }
      catch (Exception e)
      {
        // A failed sync is only logged; the step is still spawned below, with the objects in
        // whatever pose they reached.
        Debug.LogError($"Failed to Sync the Kinematic Object States:\n{e.AggregateMessages()}");
      }

      modularStep.SetSpawnPoseAsync(CalculateSpawnPosition(),
        Quaternion.LookRotation(CameraCache.Main.transform.forward),
        _lastAttachedAttachable);

      AddNewStep(modularStep);

      await UniTask.WaitUntil(() => modularStep == null || modularStep.IsInitialized);
    }

    /// <summary>
    /// The manager's add is not awaited here.
    /// </summary>
    private void AddNewStep(Step modularStep) => _modularSystemManager.AddNewStepAsync(modularStep);

    private static Vector3 CalculateSpawnPosition()
    {
      var forwardTransform = CameraCache.Main.transform;
      // 0.35 units along the camera's forward: a camera at (0, 1.6, 0) looking along +Z gives (0,
      // 1.6, 0.35).
      return forwardTransform.position + forwardTransform.forward * 0.35f;
    }

    #region OnEvent

    protected virtual void OnSpawningAvailabilityChanged(bool isSpawningAvailable) => SpawningAvailabilityChanged?.Invoke(isSpawningAvailable);

    #endregion OnEvent
  }
}
