using System;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.Assembly.GUI;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Utilities;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

/// <summary>
/// Creates one controller panel per hand from a shared prefab, fades the panels on controller, hand
/// and menu events from ControllerManager, and re-raises those events for its own listeners.
/// </summary>
public class AssemblyFeatureManager : IDisposable
{
    private ControllerManager _controllerManager;
    private ControllerPanel _leftControllerPanel;
    private ControllerPanel _rightControllerPanel;
    private QuickAccessMenuMediator _quickAccessMenuMediator;

    private GameObject _controllerPanelPrefab;

    public event Action SwitchedToController;

    public event Action SwitchedToHands;

    public event Action<Handedness> SwitchedControllerToHand;

    /// <summary>
    /// Setup finishes after the constructor returns. Until both yields in InitializeAsync have
    /// passed, the panel fields are null and no ControllerManager events are handled.
    /// </summary>
    public AssemblyFeatureManager(GameObject controllerPanelPrefab)
    {
        _controllerManager = Singleton<ControllerManager>.Instance;
        _quickAccessMenuMediator = UnityEngine.Object.FindObjectOfType<QuickAccessMenuMediator>();

        _controllerPanelPrefab = controllerPanelPrefab;

        InitializeAsync();
    }

    private async void InitializeAsync()
    {
        // NOTE: Delay the instantiation of the Controller Panels, so that the 'fade in/out'
        // animations start to play only after everything was fully loaded.
        await Task.Yield();

        var leftControllerPanelGO = UnityEngine.Object.Instantiate(_controllerPanelPrefab);
        var rightControllerPanelGO = UnityEngine.Object.Instantiate(_controllerPanelPrefab);

        _leftControllerPanel = leftControllerPanelGO.GetComponent<ControllerPanel>();
        _rightControllerPanel = rightControllerPanelGO.GetComponent<ControllerPanel>();

        // NOTE: Wait until the controller panel's start methods are processed
        // and the components are assigned..
        await Task.Yield();

        Controller leftController = _controllerManager.GetControllerByHandedness(Handedness.Left);
        Controller rightController = _controllerManager.GetControllerByHandedness(Handedness.Right);

        _leftControllerPanel.Initialize(leftController);
        _rightControllerPanel.Initialize(rightController);

        // Subscribing last means no handler can run against a panel that Initialize has not yet
        // set up.
        _controllerManager.SwitchedToControllers += OnSwitchedToController;
        _controllerManager.AllControllerLost += OnSwitchedToHands;
        _controllerManager.SwitchedControllerToHand += OnSwitchedControllerToHand;
        _controllerManager.MenuRequestedByController += OnMenuActivated;
    }

    /// <summary>
    /// The yield gives the menu mediator a frame to create or remove its menu object first. The
    /// panel then fades out while a menu object exists and fades back in when none does.
    /// </summary>
    private async void OnMenuActivated(Handedness handedness)
    {
        await UniTask.Yield();

        if (handedness == Handedness.Left)
        {
            if (_quickAccessMenuMediator.QuickAccessMenuObject != null)
            {
                _leftControllerPanel.FadeOutAsync(false);
            }
            else
            {
                _leftControllerPanel.FadeIn();
            }
        }
        else
        {
            if (_quickAccessMenuMediator.QuickAccessMenuObject != null)
            {
                _rightControllerPanel.FadeOutAsync(false);
            }
            else
            {
                _rightControllerPanel.FadeIn();
            }
        }
    }

    private void OnSwitchedToController()
    {
        SwitchedToController?.Invoke();
    }

    /// <summary>
    /// Losing all controllers hides both panels, not only the panel of one hand.
    /// </summary>
    private void OnSwitchedToHands()
    {
        SwitchedToHands?.Invoke();
        SetControllerPanelsVisibility(false);
    }

    private void OnSwitchedControllerToHand(Handedness handedness)
    {
        SwitchedControllerToHand?.Invoke(handedness);

        // Note: The Magic Leap needs special treatment as any control initializations or deactivations
        // come with various delays and are wrestling with the 'trying to re-stablish the controller..'.
        // The following bypasses cover most scenarios around the fading since in- and out-fading while
        // implementing the unique data-driven rotations for the different controller may bring up
        // situations like hovering at a clicked button which just faded out, hovering at a button in
        // a faded in position, or rendering them for the opposite hand because they have been switched
        // whilst the change or the internal animation is not complete.


        if (_leftControllerPanel.IsVisible && handedness == Handedness.Right)
        {
            Debug.Log(
                $"Force closing the Assembly Controller Panel as the Controller switched to the '{handedness}' hand..",
                _leftControllerPanel.gameObject);
            _leftControllerPanel.FadeOutAsync(true);
        }

        // Only a visible panel on the side opposite the new hand is force-closed. The panel of the
        // hand now holding the controller keeps its state.
        if (_rightControllerPanel.IsVisible && handedness == Handedness.Left)
        {
            Debug.Log(
                $"Force closing the Assembly Controller Panel as the Controller switched to the '{handedness}' hand..",
                _rightControllerPanel.gameObject);
            _rightControllerPanel.FadeOutAsync(true);
        }
    }

    private void SetControllerPanelsVisibility(bool visible)
    {
        if (visible)
        {
            _leftControllerPanel.FadeIn();
            _rightControllerPanel.FadeIn();
            return;
        }

        _leftControllerPanel.FadeOutAsync(false);
        _rightControllerPanel.FadeOutAsync(false);
    }

    /// <summary>
    /// Both outs are always set, and the result is true only when support differs. For example, HL1
    /// to ML2 gives false and false, and returns false.
    /// </summary>
    public static bool QrAlignmentSupportChanged(DeviceModel previousDevice, DeviceModel newDevice,
        out bool wasSupported, out bool isSupported)
    {
        wasSupported = IsQrAlignmentSupported(previousDevice);
        isSupported = IsQrAlignmentSupported(newDevice);
        return wasSupported != isSupported;
    }

    /// <summary>
    /// Only Unknown, ML2 and HL1 are excluded. Any other model counts as supported, including
    /// values added to the enum later.
    /// </summary>
    private static bool IsQrAlignmentSupported(DeviceModel deviceModel)
    {
        return deviceModel switch
        {
            DeviceModel.Unknown => false,
            DeviceModel.ML2 => false,
            DeviceModel.HoloLens1 => false,
            _ => true,
        };
    }

    /// <summary>
    /// Each panel is null-checked because this can run before InitializeAsync has created it.
    /// </summary>
    public void DeviceModelChangedFromToMagicLeap()
    {
        if (_leftControllerPanel != null)
        {
            _leftControllerPanel.TryAdjustmentsFromToMagicLeapControllers();

            Debug.Log("Adjusting Assembly Extension Controller Panel on the Left Controller..",
                _leftControllerPanel);
        }

        if (_rightControllerPanel != null)
        {
            _rightControllerPanel.TryAdjustmentsFromToMagicLeapControllers();

            Debug.Log("Adjusting Assembly Extension Controller Panel on the Right Controller..",
                _rightControllerPanel);
        }
    }

    /// <summary>
    /// This is the opposite default from IsQrAlignmentSupported. Only the three listed models have
    /// controller support, and any other value gives false.
    /// </summary>
    public static bool HasControllerSupport(DeviceModel deviceModel)
    {
        return deviceModel switch
        {
            DeviceModel.ML2 => true,
            DeviceModel.HL2_MATTE => true,
            DeviceModel.HL2_SNOWDUNE => true,
            _ => false
        };
    }

    /// <summary>
    /// The returned task is already complete and does not wait for either panel's
    /// DeinitializeAsync.
    /// </summary>
    public Task Deinitialize()
    {
        _leftControllerPanel.DeinitializeAsync();
        _rightControllerPanel.DeinitializeAsync();

        Dispose();

        return Task.CompletedTask;
    }

    /// <summary>
    /// With field-like events, removing a handler that was never added does nothing, so this also
    /// works if InitializeAsync never subscribed.
    /// </summary>
    public void Dispose()
    {
        _controllerManager.SwitchedToControllers -= OnSwitchedToController;
        _controllerManager.AllControllerLost -= OnSwitchedToHands;
        _controllerManager.SwitchedControllerToHand -= OnSwitchedControllerToHand;
        _controllerManager.MenuRequestedByController -= OnMenuActivated;
    }
}
