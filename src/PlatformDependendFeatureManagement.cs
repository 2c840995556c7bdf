using Microsoft.MixedReality.Toolkit.Utilities;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// Add to unique Gameobject.
/// The class provides information on how certain features can be used on this plattform.
/// </summary>
public class PlatformDependendFeatureManagement : BindableMonoBehaviour
{
    /// <summary>
    /// Only the camera flag is serialized. The other flags start false until set in code.
    /// </summary>
    private bool _canUseVisionLib;
    [SerializeField]
    private bool _canUseCamera;
    private bool _canUseQrTracking;

    public bool CanUseVisionLib
    {
        get => _canUseVisionLib;
        // SetProperty raises change notifications, so bound views follow each assignment.
        set => SetProperty(ref _canUseVisionLib, value);
    }
    public bool CanUseCamera
    {
        get => _canUseCamera;
        set => SetProperty(ref _canUseCamera, value);
    }
    public bool CanUseQrTracking
    {
        get => _canUseQrTracking;
        set => SetProperty(ref _canUseQrTracking, value);
    }

    // Used by IsarAudioTest UICanvas in Inspector
    public void ToggleCanUseCamera()
    {
        // Goes through the property so that bindings are notified.
        CanUseCamera = !_canUseCamera;
    }

    void Start()
    {
        // Registered under the class name, so bindings locate it by that name. It is removed again
        // in OnDestroy.
        BindingManager.Instance.AddSource(this, nameof(PlatformDependendFeatureManagement));
    }

    private void OnDestroy()
    {
        BindingManager.Instance.RemoveSource(this);
    }
}
