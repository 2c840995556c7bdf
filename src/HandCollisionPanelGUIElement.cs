/*
 * Drives a panel of collision visualization toggles: outline, outline plus, intersection, and hand
 * rejection with a left or right hand choice. Start maps each collision type to its toggle and
 * wires toggle and button events to SetMode, which clears the other toggles and forwards the
 * chosen mode through the actions given to Initialize. UpdateGUI works in the other direction: it
 * sets the toggles to match a mode supplied from outside and refreshes the hand rejection controls
 * from the hand rejection mediator. When hand rejection is on, a marker reports the expected load,
 * based on the total vertex count of the raycast meshes.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Localization.Components;
using Zenject;
using DynamicRaycastJobs;

public class HandCollisionPanelGUIElement : BasePanelGUIElement
{
    [SerializeField]
    private Interactable _handOutlineToggle;
    [SerializeField]
    private Interactable _handOutlinePlusToggle;
    [SerializeField]
    private Interactable _handIntersectionToggle;

    [SerializeField]
    private CalriNiaAction _handRejectionToggle;
    [SerializeField]
    private CalriNiaAction _handRejectionLeftHandButton;
    [SerializeField]
    private CalriNiaAction _handRejectionRightHandButton;
    [SerializeField]
    private GameObject _handRejectionLeftHandSelected;
    [SerializeField]
    private GameObject _handRejectionRightHandSelected;

    [SerializeField]
    private GameObject _stablePerformanceMarkerText;
    [SerializeField]
    private GameObject _moderatePerformanceMarkerText;
    [SerializeField]
    private GameObject _criticalPerformanceMarkerText;

    [Space]
    [SerializeField]
    private TextMeshProUGUI _outlinePlusToggleLabel;
    [SerializeField]
    private TextMeshProUGUI _outlinePlusNotSupportedFootNote;

    [Space]
    [SerializeField]
    private LocalizeStringEvent _outlinePlusToggleLocaEvent;
    [SerializeField]
    private LocalizeStringEvent _outlinePlusNotSupportedFootNoteLocaEvent;

    private CollisionToolPanelGUIActions _actions;
    [Inject]
    private HandCollisionPanelGUIMediator _handCollisionPanelGUIMediator;
    /// <summary>
    /// Read through the injected mediator on every access rather than being cached.
    /// </summary>
    private HandRejectionMediator _handRejectionMediator => _handCollisionPanelGUIMediator.HandRejectionMediator;

    /// <summary>
    /// Both hand rejection types map to the same toggle component, which ResetOtherToggles must
    /// account for when switching hands.
    /// </summary>
    private Dictionary<CollisionVisualType, Interactable> _toolSwitches = new Dictionary<CollisionVisualType, Interactable>();

    /// <summary>
    /// Must run before any toggle fires, because SetMode reads _actions. It returns this so the
    /// call can be chained.
    /// </summary>
    public HandCollisionPanelGUIElement Initialize(CollisionToolPanelGUIActions actions)
    {
        _actions = actions;
        return this;
    }

    /// <summary>
    /// Only sets toggle states; it never calls SetMode, so no mode is sent back through the
    /// actions. A type outside the three cases, such as Standard, leaves every visual toggle off
    /// after the reset.
    /// </summary>
    public void UpdateGUI(CollisionVisualType collisionType, bool isHandMesh)
    {
        ResetOtherToggles(collisionType);
        switch (collisionType)
        {
            case CollisionVisualType.Outline:
                _handOutlineToggle.IsToggled = true;
                break;
            case CollisionVisualType.OutlinePlus:
                _handOutlinePlusToggle.IsToggled = true;
                break;
            case CollisionVisualType.Intersection:
                _handIntersectionToggle.IsToggled = true;
                break;
            default:
                break;
        }

        UpdateHandRejectionUi();
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so this registration depends on Start running once
    /// per instance. Each visual toggle falls back to Standard when it is deselected.
    /// </summary>
    private void Start()
    {
        _toolSwitches.Add(CollisionVisualType.Outline, _handOutlineToggle);
        _toolSwitches.Add(CollisionVisualType.OutlinePlus, _handOutlinePlusToggle);
        _toolSwitches.Add(CollisionVisualType.Intersection, _handIntersectionToggle);
        _toolSwitches.Add(CollisionVisualType.HandRejection_LeftHand, _handRejectionToggle.InteractableComponent);
        _toolSwitches.Add(CollisionVisualType.HandRejection_RightHand, _handRejectionToggle.InteractableComponent);

        _handOutlineToggle.GetReceiver<InteractableOnToggleReceiver>().OnSelect.AddListener(()
            => SetMode(CollisionVisualType.Outline));
        _handOutlineToggle.GetReceiver<InteractableOnToggleReceiver>().OnDeselect.AddListener(()
            => SetMode(CollisionVisualType.Standard));

        _handOutlinePlusToggle.GetReceiver<InteractableOnToggleReceiver>().OnSelect.AddListener(()
            => SetMode(CollisionVisualType.OutlinePlus));
        _handOutlinePlusToggle.GetReceiver<InteractableOnToggleReceiver>().OnDeselect.AddListener(()
            => SetMode(CollisionVisualType.Standard));

        _handIntersectionToggle.GetReceiver<InteractableOnToggleReceiver>().OnSelect.AddListener(()
            => SetMode(CollisionVisualType.Intersection));
        _handIntersectionToggle.GetReceiver<InteractableOnToggleReceiver>().OnDeselect.AddListener(()
            => SetMode(CollisionVisualType.Standard));

        _handRejectionToggle.AddToggleListener(HandRejectionToggle_Toggled);
        _handRejectionLeftHandButton.SetAction(HandRejectionLeftHandButton_Clicked);
        _handRejectionRightHandButton.SetAction(HandRejectionRightHandButton_Clicked);
    }

    private void UpdateHandRejectionUi()
    {
        // When hand rejection is off, both hand buttons are disabled, and the early return leaves
        // the hand selection markers in their previous state.
        var handedness = _handRejectionMediator.CurrentHandedness;
        var isEnable = _handRejectionMediator.IsEnable;
        UpdatePerformanceMarkerUi(isEnable);
        _handRejectionToggle.SetToggledState(isEnable);
        _handRejectionLeftHandButton.SetEnable(isEnable);
        _handRejectionRightHandButton.SetEnable(isEnable);

        if (isEnable == false)
        {
            return;
        }

        _handRejectionLeftHandSelected.SetActive(handedness == Handedness.Left);
        _handRejectionRightHandSelected.SetActive(handedness == Handedness.Right);
    }

    private void UpdatePerformanceMarkerUi(bool isEnable)
    {
        if (isEnable == false)
        {
            _stablePerformanceMarkerText.SetActive(false);
            _moderatePerformanceMarkerText.SetActive(false);
            _criticalPerformanceMarkerText.SetActive(false);
            return;
        }

        var totalVertexCount = 0;
        // Sums the original mesh vertex counts over every registered raycast object. An empty list
        // gives 0, which shows the stable marker.
        DRCS.DRCSObjects.ForEach((drcObject) => { totalVertexCount += drcObject.originalMesh.vertexCount; });

        // Up to 1,000,000 vertices is stable, 1,000,001 to 5,000,000 is moderate, and above
        // 5,000,000 is critical, so exactly one marker shows; for example, 3,200,000 vertices
        // shows only the moderate one.
        var isStablePerformance = totalVertexCount <= 1000000;
        var isModeratePerformance = totalVertexCount <= 5000000 && totalVertexCount > 1000000;
        var isCriticalPerformance = totalVertexCount > 5000000;

        _stablePerformanceMarkerText.SetActive(isStablePerformance);
        _moderatePerformanceMarkerText.SetActive(isModeratePerformance);
        _criticalPerformanceMarkerText.SetActive(isCriticalPerformance);
    }

    private void HandRejectionToggle_Toggled(bool isToggle)
    {
        var handedness = _handRejectionMediator.CurrentHandedness;
        var targetType = CollisionVisualType.Standard;

        if (isToggle)
        {
            // A handedness other than Left or Right keeps Standard, so turning the toggle on then
            // acts the same as turning it off.
            targetType = handedness switch
            {
                Handedness.Left => CollisionVisualType.HandRejection_LeftHand,
                Handedness.Right => CollisionVisualType.HandRejection_RightHand,
                _ => targetType
            };
        }
        else
        {
            targetType = CollisionVisualType.Standard;
        }

        SetMode(targetType);
    }

    private void HandRejectionLeftHandButton_Clicked()
    {
        // The markers are set directly here because SetMode does not refresh the hand rejection
        // UI.
        _handRejectionLeftHandSelected.SetActive(true);
        _handRejectionRightHandSelected.SetActive(false);
        SetMode(CollisionVisualType.HandRejection_LeftHand);
    }

    private void HandRejectionRightHandButton_Clicked()
    {
        _handRejectionLeftHandSelected.SetActive(false);
        _handRejectionRightHandSelected.SetActive(true);
        SetMode(CollisionVisualType.HandRejection_RightHand);
    }

    private void ResetModes()
    {
        SetMode(CollisionVisualType.Standard);
    }

    private void SetMode(CollisionVisualType collisionMode)
    {
        ResetOtherToggles(collisionMode);
        // The null-conditional guards only the delegate; _actions itself must already be set by
        // Initialize.
        _actions.SetCollisionMode?.Invoke(collisionMode, true);
    }

    private void ResetOtherToggles(CollisionVisualType collisionMode)
    {
        var filteredPairs = _toolSwitches
            .Where(kvp => kvp.Key != collisionMode);

        // Every entry except the chosen mode is switched off, unless both the entry and the mode
        // are hand rejection types, because those share one toggle. For example, choosing
        // HandRejection_LeftHand leaves the RightHand entry, and so the rejection toggle, on,
        // while outline, outline plus and intersection go off.
        foreach (var kvp in filteredPairs.Where(kvp => kvp.Key != CollisionVisualType.HandRejection_LeftHand && kvp.Key != CollisionVisualType.HandRejection_RightHand || (collisionMode != CollisionVisualType.HandRejection_LeftHand && collisionMode != CollisionVisualType.HandRejection_RightHand)))
        {
            kvp.Value.IsToggled = false;
        }
    }
}
