using System;
using System.Collections;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.XR;
using UnityEngine.XR.Management;
using Zenject;

#pragma warning disable CS0618

///<summary>
/// This mediator controls the planar reprojection mode on the streaming device (HoloLens 2 or IsarDevice)
///</summary>
public class FocusPlaneController : BaseCalnoDexMediator
{
    /// <summary>
    /// Supplies the loader-switch event after which the display subsystem is fetched again.
    /// </summary>
    [SerializeField, Inject]
    private IsarPreparationMediator _isarPreparationMediator;

    private ICalnoDexSettingsProvider _settingsProvider;

    private const string ARSETTINGSCONTAINER_KEY = "AugmentedReality";
    private const string DYNAMIC_FOCUS_PLANE_KEY = "FokusPlaneToggle";
    [SerializeField]
    private SettingsManager _settingsManager;

    [SerializeField] private float MeshRaycastDistance = 1000f;
    /// <summary>
    /// The minimum distances keep the focus point at least this far from the camera, even when a
    /// hit is closer.
    /// </summary>
    [SerializeField] private float MinimumUiReprojectionDistance = 0.3f;
    [SerializeField] private float MinimumMeshReprojectionDistance = 0.3f;
    [SerializeField] private float UiCurrentForwardDistance = 2f;
    [SerializeField] private float LastMeshForwardDistance = 2f;
    [SerializeField] private float LastAirPointDistance = 2f;
    /// <summary>
    /// Used when neither the UI nor a mesh is hit and no air point applies.
    /// </summary>
    [SerializeField] private float DefaultReprojectionDistance = 2f;

    [SerializeField] private PlanarDebugMode DebugMode;

    // Layers that will be taken into account for raycasting from Camera perspective, eg. UI ray.
    [SerializeField] private LayerMask UiCastLayerMask;

    private Vector3 _lastMeshHitPoint;
    [SerializeField]
    private float _angleWithLastHit = 0f;
    [SerializeField]
    private float _airPointAngleMaxValue = 4.0f;

    private XRDisplaySubsystem _displaySubsystem;
    private Transform _cameraTransform;
    private Vector3 _cameraPosition;
    private Vector3 _cameraForward;


    [SerializeField] private GameObject _debugRayPoint;
    [SerializeField] private GameObject _followingRayPoint;
    [Header("Debug")]
    public GameObject ManualReprojectionPoint;
    [SerializeField] private float _followDuration = 1.0f;
    [SerializeField] private bool _airPointPositionValid = false;
    [SerializeField] private Vector3 _currentAirPoint;


    private bool _isFocusPlaneOn = false;
    private GameObject _focusedObject;
    private Vector3 _newFocusPoint = Vector3.zero;
    private bool _isDepthBufferEnabled;
    private ICalriNiaPlatformProvider _platformProvider;

    public override void Initialize()
    {
        base.Initialize();
        // Runs as a coroutine so it can wait for XR loader initialisation without blocking.
        StartCoroutine(nameof(Init));
    }

    private IEnumerator Init()
    {
        // In spectator mode nothing is subscribed or loaded. Update then still moves the follower,
        // but the raycast returns early without a display subsystem.
        if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.IsarSpectator)
        { // there is no point in running this class using the Isar Spectator

            yield break;
        }

        _platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
        _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;

        // While depth is enabled, Update skips all focus-plane work. A platform change
        // re-evaluates this flag.
        _isDepthBufferEnabled = _platformProvider.MixedRealityPlatform.StreamConnectionInfo.ConnectionInfo.renderConfig.depthEnabled != 0;

        // The camera is cached once, so a later change of main camera is not followed.
        _cameraTransform = Camera.main.transform;

        _settingsProvider = CalnoDex.ApplicationSettingsProvider;
        _settingsProvider.SettingsDataChanged += SettingsProvider_SettingsDataChanged;

        // This is read early so the flag is set before any subsystem exists. The result is ignored
        // here because it is reapplied once the subsystem loads.
        GetReprojectionModeSetting(out _, out _isFocusPlaneOn);

        _isarPreparationMediator.OnXrLoaderSwitchingFinished += IsarPreparationMediator_OnXrLoaderSwitchingFinished;


        // Polls every 0.1 s in real time, independent of timeScale. The loop exits as soon as a
        // loader is active or initialisation reports complete.
        while (XRGeneralSettings.Instance.Manager.activeLoader == null &&
               !XRGeneralSettings.Instance.Manager.isInitializationComplete)
        {
            yield return new WaitForSecondsRealtime(0.1f);
        }

        if (_settingsProvider.IsInitialized)
        {
            LoadDisplaySubsystem();
        }
        else
        {
            // The later handler loads the display subsystem and applies the mode once settings are
            // ready.
            _settingsProvider.SettingsReadyToUse += SettingsProvider_SettingsReadyToUse;
        }
    }

    private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
    {
        _isDepthBufferEnabled = xrPlatform.StreamConnectionInfo.ConnectionInfo.renderConfig.depthEnabled != 0;
    }

    public void SetReprojectionModeSetting(bool value)
    {
        // Only writes the setting; it does not touch the display subsystem itself.
        _settingsProvider.TrySetValueToSettings(ARSETTINGSCONTAINER_KEY, DYNAMIC_FOCUS_PLANE_KEY, value, true);
    }

    public void GetReprojectionModeSetting(out bool isSettingAvailable, out bool value)
    {
        // Both outputs are false when the provider is not yet assigned, for example before Init
        // has reached it.
        if (_settingsProvider == null)
        {
            isSettingAvailable = false;
            value = false;
            return;
        }

        isSettingAvailable = _settingsProvider.TryGetValueFromSettings(ARSETTINGSCONTAINER_KEY, DYNAMIC_FOCUS_PLANE_KEY, out value);
    }

    private void SettingsProvider_SettingsReadyToUse()
    {
        LoadDisplaySubsystem();
    }

    private void SetReprojectionModeBySettings()
    {
        if (!_settingsProvider.IsInitialized)
        {
            Debug.LogError("Settings provider not initialized");
            return;
        }

        GetReprojectionModeSetting(out var settingAvailable, out _isFocusPlaneOn);

        if (settingAvailable)
        {
            SetReprojectionMode(_isFocusPlaneOn);
        }
        else
        {
            Debug.LogError("Could not find Dynamic Focus Plane Setting");
        }
    }

    private void SettingsProvider_SettingsDataChanged(IParsedSettingsContainer settingsContainer, bool isDirty)
    {
        if (settingsContainer.Category == ARSETTINGSCONTAINER_KEY)
        {
            // Throws if the entry is missing or is not a bool.
            _isFocusPlaneOn = (bool)settingsContainer.Settings[DYNAMIC_FOCUS_PLANE_KEY];
            SetReprojectionMode(_isFocusPlaneOn);
        }
    }

    private void SetReprojectionMode(bool isFocusPlaneOn)
    {
        // Outside a running subsystem the mode is only warned about, not stored. It must be
        // reapplied after LoadDisplaySubsystem.
        if (_displaySubsystem != null && _displaySubsystem.running)
        {
            _displaySubsystem.reprojectionMode = isFocusPlaneOn
                ? XRDisplaySubsystem.ReprojectionMode.PositionAndOrientation
                : XRDisplaySubsystem.ReprojectionMode.OrientationOnly;
        }
        else
        {
            Debug.LogWarning("DisplaySubsystem not Initialized yet; Cannot set DynamicFocusPlane");
        }
    }

    private void IsarPreparationMediator_OnXrLoaderSwitchingFinished()
    {
        LoadDisplaySubsystem();
    }

    private void LoadDisplaySubsystem()
    {
        // A null active loader throws here, before the try block.
        var xrLoader = XRGeneralSettings.Instance.Manager.activeLoader;
        _displaySubsystem = xrLoader.GetLoadedSubsystem<XRDisplaySubsystem>();

        try
        {
            // A failure while applying the settings is only logged, so a loader switch still keeps
            // the new subsystem.
            SetReprojectionModeBySettings();
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }
    }


    void Update()
    {
        if (_isDepthBufferEnabled)
        {
            return;
        }
        // The follower moves before the new point is computed, so it trails the previous frame's
        // target.
        MoveFollowerTowardsTarget();
        RaycastUIAndModels();
    }

    /// <summary>
    /// This method of raycasting tries to get an estimate distance to the content that is currently watched by the camera.
    /// - Evaluates UI raycast plane distance
    ///   - If no plane was intersected by the ray, do not take this value into account
    /// - Evaluates the the DynamicRaycast distance to the Mesh object
    ///   - If the there was no hit in this frame, and the last visible mesh was at least the maximum air point angle off to the camera forward, the forward distance for meshes will not be updated
    ///   - If the last visible mesh was within the maximum air point angle to the camera forward, a forward air point will be calculated based on the last reprojection distance
    /// - Decides which distance should be taken into account when setting the focus point
    /// - Turns the result point onto the debugCube for debug
    /// </summary>
    private void RaycastUIAndModels()
    {
        //Check if Current Session is up and running 
        if (_displaySubsystem == null || !_displaySubsystem.running)
        {
            // Nothing is computed or set until a running display subsystem exists.
            return;
        }

        //Check if planar reprojection is activated
        if (!_isFocusPlaneOn)
        {
            return;
        }

        //Optimize available variables
        _cameraPosition = _cameraTransform.position;
        _cameraForward = _cameraTransform.forward;

        //Create Ray
        var cameraRay = new Ray(_cameraPosition, _cameraForward);

        //Evalute Collider UI Plane Raycast
        bool didUiCollide = false;
        float uiPlaneHitDistance = float.PositiveInfinity;
        Vector3 uiPlaneHitPoint;

        didUiCollide = Physics.Raycast(cameraRay, out var uiHit, MeshRaycastDistance, UiCastLayerMask);

        if (didUiCollide)
        {
            uiPlaneHitPoint = uiHit.point;
            uiPlaneHitDistance = Mathf.Abs(Vector3.Distance(_cameraPosition, uiPlaneHitPoint));
            // Example: a UI hit at 0.2 gives 0.3 with the default minimum. This value persists
            // across frames without a UI hit.
            UiCurrentForwardDistance = Math.Max(MinimumUiReprojectionDistance, uiPlaneHitDistance);
        }

        //Evaluate Mesh Hit Raycast
        DynamicRaycastJobs.DRCHitInfo hitInfo = new DynamicRaycastJobs.DRCHitInfo();
        bool didMeshCollide = false;
        float meshHitDistance = float.PositiveInfinity;
        didMeshCollide = DynamicRaycastJobs.DRCS.RayCast(CreateDRCRay(), MeshRaycastDistance, ref hitInfo, true);
        bool pointOfInterestedBehindSurface = false;
        // Debug angle to see if we are still watching 
        float angleWithAir = 0.0f;

        if (didMeshCollide)
        {
            // Only mesh hits update the remembered point and distance, and re-arm the air point.
            if (hitInfo.hitObject != null && hitInfo.hitObjectType != DynamicRaycastJobs.ObjectType.Collider)
            {
                _lastMeshHitPoint = hitInfo.hitPoint;
                meshHitDistance = Mathf.Abs(Vector3.Distance(_cameraPosition, _lastMeshHitPoint));

                LastMeshForwardDistance = Math.Max(MinimumMeshReprojectionDistance, meshHitDistance);
                _airPointPositionValid = true;
            }
        }
        else
        {
            // Point of interesting is potentially behind a surface that was hit before
            if (_airPointPositionValid)
            {
                // Angle to determine if still in focus of last info about hit point
                Vector3 vectorToLastHit = _lastMeshHitPoint - _cameraPosition;
                // Example with the 4 degree limit: the last hit 3 degrees off forward keeps the
                // air point, while 5 degrees drops it until the next mesh hit.
                _angleWithLastHit = Vector3.Angle(_cameraForward, vectorToLastHit);

                if (_angleWithLastHit < _airPointAngleMaxValue)
                {
                    pointOfInterestedBehindSurface = true;

                    // The air point lies along the current forward at the last mesh distance. The
                    // resulting distance equals LastMeshForwardDistance, which is already clamped.
                    _currentAirPoint = (_cameraPosition + _cameraForward * LastMeshForwardDistance);

                    angleWithAir = Mathf.Abs(Vector3.Distance(_cameraPosition, _currentAirPoint)); ;
                    LastAirPointDistance = Math.Max(MinimumMeshReprojectionDistance, angleWithAir);
                }
                else
                {
                    // Future raycast should not use air point, because content is far away in angle compared to last hit
                    _airPointPositionValid = false;
                }
            }
        }

        // Evaluate Culling between Mesh and UI results
        bool takeUiIntoAccount = false;

        // UI wins when it is nearer than the mesh hit, or when only the UI was hit.
        if (didUiCollide)
        {
            if (didMeshCollide)
            {
                takeUiIntoAccount = meshHitDistance > uiPlaneHitDistance;
            }
            else
            {
                takeUiIntoAccount = true;
            }
        }

        // Evaluate actual result
        if (!didUiCollide && !didMeshCollide)
        {
            // With no hits at all, the air point distance is used if still valid, otherwise
            // DefaultReprojectionDistance (2 by default).
            if (pointOfInterestedBehindSurface)
            {
                SetFocusPointAtDistance(LastAirPointDistance);
            }
            else
            {
                SetFocusPointAtDistance(DefaultReprojectionDistance);
            }
        }
        else if (takeUiIntoAccount)
        {
            SetFocusPointAtDistance(UiCurrentForwardDistance);
        }
        else if (didMeshCollide)
        {
            SetFocusPointAtDistance(LastMeshForwardDistance);
        }
        else
        {
            // Any UI hit without a nearer mesh sets takeUiIntoAccount, so the branches above cover
            // every case.
            Debug.LogError($"Planar Reprojection: Should have not landed here");
        }

        // The debug point is the target the follower smooths towards, so it is required whenever
        // this point is reached.
        _debugRayPoint.transform.position = _newFocusPoint;

        // Only these three modes push a focus plane. Any other value computes the point but sets
        // nothing.
        switch (DebugMode)
        {
            case PlanarDebugMode.TurnedOn:

                SetFocusPlane(_newFocusPoint);
                break;

            case PlanarDebugMode.WithSmoothing:

                // The smoothed follower position lags the raw point by the follow duration.
                SetFocusPlane(_followingRayPoint.transform.position);
                break;

            case PlanarDebugMode.ManualSetup:

                SetFocusPlane(ManualReprojectionPoint.transform.position);
                break;
        }
    }

    private void SetFocusPlane(Vector3 planePosition)
    {
        // The plane normal points from the camera to the focus point; velocity is passed as zero.
        Vector3 diff = planePosition - _cameraPosition;
        Vector3 normal = diff.normalized;

        _displaySubsystem.SetFocusPlane(planePosition, normal, Vector3.zero);
    }


    private void SetFocusPointAtDistance(float distanceFromCamera)
    {
        _newFocusPoint = _cameraPosition + _cameraForward * distanceFromCamera;
    }


    private DynamicRaycastJobs.DRCRay CreateDRCRay()
    {
        return new DynamicRaycastJobs.DRCRay(_cameraTransform.position, _cameraTransform.forward);
    }

    private void MoveFollowerTowardsTarget()
    {
        if (_debugRayPoint != null)
        {
            // Example: at 0.016 s per frame and a duration of 1, it moves 1.6% of the remaining
            // gap each frame. A duration of 0 gives infinity, clamped to 1, so it snaps.
            float t = Mathf.Clamp01(Time.deltaTime / _followDuration);

            _followingRayPoint.transform.position =
                Vector3.Lerp(_followingRayPoint.transform.position, _debugRayPoint.transform.position, t);
        }
        else
        {
            Debug.LogError("No target transform assigned.");
        }
    }
}
