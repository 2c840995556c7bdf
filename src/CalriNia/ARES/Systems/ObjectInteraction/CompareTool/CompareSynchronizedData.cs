/*
 * Holds a serializable snapshot of the comparing tool's shared state and applies a received
 * snapshot to the local tool. That state covers selection mode, both compared objects as network
 * id plus parent network id, compare axis, the bound, invert and A-to-B flags, and the bound
 * position. InitData copies the incoming values and switches the selection mode. It then resolves
 * both objects through the multi-user service and the hierarchy mediator. On the first call where
 * both resolve, it replays selections, axis, bound box, A-to-B, invert and bound position in that
 * order. The public per-setting methods each apply one field from the current values, and
 * ResetData restores defaults and clears the init flag so the full replay can run again.
 */
using System;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
[Serializable]
public class CompareSynchronizedData
{
    /// <summary>
    /// Starts at -1 and ResetData restores -1; CopyData does not copy it, so a received snapshot
    /// leaves it unchanged.
    /// </summary>
    public int SenderNetworkId = -1;
    /// <summary>
    /// SelectionObject treats 1 as the first slot and any other value as the second slot.
    /// </summary>
    public int SelectedObjectIndex;
    /// <summary>
    /// Cast to ComparingSelectionType in SelectionMode.
    /// </summary>
    public int SelectionModeIndex;
    /// <summary>
    /// Together with CurrentSelectedParentNetworkId, names the object SelectionObject resolves; the
    /// parent id locates the hierarchy tree.
    /// </summary>
    public uint CurrentSelectedNetworkId;
    public uint CurrentSelectedParentNetworkId;
    public uint FirstSelectedNetworkId;
    public uint SecondSelectedNetworkId;
    public uint FirstSelectedParentNetworkId;
    public uint SecondSelectedParentNetworkId;
    
    /// <summary>
    /// Cast to CompareAxis in ComparingAxis.
    /// </summary>
    public int CompareModeIndex;
    
    public bool IsCompareBoundEnabled = true;
    public bool IsInvertPriorityEnabled = true;
    
    /// <summary>
    /// Passed to ComparingBoundBox.ForcePosition and applied along the bound box's current axis.
    /// </summary>
    public float CompareBoundPosition;
    
    public bool IsSelectedFromHierarchy;

    public bool IsAtoBMode;

    private ComparingToolMediator _comparingToolMediator;
    /// <summary>
    /// Read through the mediator on every access, so the mediator must already expose a
    /// ComparingTool before any apply method runs.
    /// </summary>
    private ComparingTool _comparingTool => _comparingToolMediator.ComparingTool;
    private ComparingSelectionModel _selectionModel => _comparingTool.SelectionDataModel;
    
    private ComparingSelectionViewModel _selectionViewModel;

    private MultiUser.HierarchySync.HierarchySynchronizationMediator _hierarchySynchronizationMediator;

    private ComparingViewModel _comparingViewModel;
    
    private MultiUserService _multiUserService;


    private SelectionUpdateInfo _firstObjectInfo;
    private SelectionUpdateInfo _secondObjectInfo;

    /// <summary>
    /// Set only after both objects resolve in InitData; it stops the full replay from running twice
    /// until ResetData clears it.
    /// </summary>
    private bool isInit;

    /// <summary>
    /// Only takes collaborators from the synchronisation object; no snapshot values are read here.
    /// </summary>
    public CompareSynchronizedData(ComparingToolSynchronisation sentComparingToolSynchronisation)
    {
        _comparingToolMediator = sentComparingToolSynchronisation.ComparingToolMediator;
        _selectionViewModel = sentComparingToolSynchronisation.SelectionViewModel;
        _hierarchySynchronizationMediator = sentComparingToolSynchronisation.HierarchySynchronizationMediator;
        _comparingViewModel = sentComparingToolSynchronisation.ComparingViewModel;
        _multiUserService = sentComparingToolSynchronisation.MultiUserService;

        _firstObjectInfo = null;
        _firstObjectInfo = null;
        isInit = false;
    }

    /// <summary>
    /// Copies the snapshot fields onto this instance; SenderNetworkId is not among them.
    /// </summary>
    private void CopyData(CompareSynchronizedData sendData)
    {
        IsSelectedFromHierarchy = sendData.IsSelectedFromHierarchy;
        SelectedObjectIndex = sendData.SelectedObjectIndex;
        SelectionModeIndex = sendData.SelectionModeIndex;
        CurrentSelectedNetworkId = sendData.CurrentSelectedNetworkId;
        FirstSelectedNetworkId = sendData.FirstSelectedNetworkId;
        FirstSelectedParentNetworkId = sendData.FirstSelectedParentNetworkId;
        SecondSelectedNetworkId = sendData.SecondSelectedNetworkId;
        SecondSelectedParentNetworkId = sendData.SecondSelectedParentNetworkId;
        CompareModeIndex = sendData.CompareModeIndex;
        IsCompareBoundEnabled = sendData.IsCompareBoundEnabled;
        IsInvertPriorityEnabled = sendData.IsInvertPriorityEnabled;
        IsAtoBMode = sendData.IsAtoBMode;
        CompareBoundPosition = sendData.CompareBoundPosition;
    }

    public void InitData(CompareSynchronizedData sendData)
    {
        CopyData(sendData);
        
        // The selection mode is switched before any selection is pushed, so the later selections
        // land in the matching mode.
        SelectionMode();

        _firstObjectInfo = GetSelectionModel(FirstSelectedNetworkId, FirstSelectedParentNetworkId);
        _secondObjectInfo = GetSelectionModel(SecondSelectedNetworkId, SecondSelectedParentNetworkId);

        // Returns before isInit is set, so a later InitData call retries the resolution and the
        // full replay.
        if (_firstObjectInfo == null || _secondObjectInfo == null)
        {
            return;
        }

        // After the first successful replay, later calls only copy values and update the selection
        // mode.
        if (isInit)
        {
            return;
        }
        
        isInit = true;

        // The index is set to 1 and then 2 so each resolved object goes to its own slot; it is
        // left at 2 afterwards.
        SelectedObjectIndex = 1;
        _selectionViewModel.MultiUserUpdateSelection(SelectedObjectIndex, _firstObjectInfo);
        SelectedObjectIndex = 2;
        _selectionViewModel.MultiUserUpdateSelection(SelectedObjectIndex, _secondObjectInfo);

        ComparingAxis();

        EnableCompareBox();
        EnableAtoB(true);
        EnableRevert();
            
        SynchronisationTransform();
    }

    public void ResetData()
    {
        IsSelectedFromHierarchy = false;
        SenderNetworkId = -1;
        SelectedObjectIndex = 0;
        SelectionModeIndex = 0;
        CurrentSelectedNetworkId = 0;
        CurrentSelectedParentNetworkId = 0;
        FirstSelectedNetworkId = 0;
        FirstSelectedParentNetworkId = 0;
        SecondSelectedNetworkId = 0;
        SecondSelectedParentNetworkId = 0;
        CompareModeIndex = 0;
        IsCompareBoundEnabled = true;
        IsInvertPriorityEnabled = false;
        IsAtoBMode = false;
        CompareBoundPosition = 0;
        _firstObjectInfo = null;
        _firstObjectInfo = null;
        isInit = false;
    }

    /// <summary>
    /// Returns null when the parent reference, its hierarchy tree or the selected object cannot be
    /// found; otherwise returns the tree node for the selected object's transform.
    /// </summary>
    private SelectionUpdateInfo GetSelectionModel(uint selectedNetworkId, uint selectedParentNetworkId)
    {
        if (!_multiUserService.TryGetReferenceById(selectedParentNetworkId, out var referenceGameObject))
        {
            return null;
        }
        
        if (!_hierarchySynchronizationMediator.TryGetHierarchyTree(referenceGameObject, out var hierarchyTree))
        {
            return null;
        }

        GameObject selectedModel = null;
        if (_multiUserService.TryGetReferenceById(selectedNetworkId, out selectedModel))
        {
            var model = hierarchyTree.GetHierarchyNode(selectedModel.transform);
            return new SelectionUpdateInfo()
            {
                SelectedModel = model,
                IsSelectedFromHierarchyPanel = IsSelectedFromHierarchy
            };
        }

        return null;
    }

    public void SelectionMode()
    {
        // The mode is rebuilt only when the type differs, so repeated snapshots with the same mode
        // do not replace the active mode.
        var newSelectionType = (ComparingSelectionType) SelectionModeIndex;
        if (_selectionModel.SelectionModeType != newSelectionType)
        {
            var selectionMode = BaseStackSelectionMode.CreateSelectionMode(newSelectionType);
            _comparingTool.UpdateSelectionMode(selectionMode);
        }
    }

    /// <summary>
    /// Logs an error and returns when the parent or its tree is missing, but does nothing and logs
    /// nothing when the selected object itself is missing.
    /// </summary>
    public void SelectionObject()
    {
        if (!_multiUserService.TryGetReferenceById(CurrentSelectedParentNetworkId, out var referenceGameObject))
        {
            Debug.LogError("[CompareSynchronizedData] The reference object of the Hierarchy Tree with Network ID could not be found");
            return;
        }

        if (!_hierarchySynchronizationMediator.TryGetHierarchyTree(referenceGameObject, out var hierarchyTree))
        {
            Debug.LogError("[CompareSynchronizedData] The reference object of the Hierarchy Tree with Network ID could not be found");
            return;
        }

        if (_multiUserService.TryGetReferenceById(CurrentSelectedNetworkId, out var selectedModel))
        {
            var model = hierarchyTree.GetHierarchyNode(selectedModel.transform);
            SelectionUpdateInfo selectionInfo = new SelectionUpdateInfo(){ SelectedModel = model, IsSelectedFromHierarchyPanel = IsSelectedFromHierarchy};
            // A slot is updated only when its stored id differs, so a repeated message for the
            // same object does not trigger the selection again; only the network id is stored, not
            // the parent id.
            if (SelectedObjectIndex == 1)
            {
                if (FirstSelectedNetworkId != CurrentSelectedNetworkId)
                {
                    FirstSelectedNetworkId = CurrentSelectedNetworkId;
                    _selectionViewModel.MultiUserUpdateSelection(SelectedObjectIndex, selectionInfo);
                }
            }
            else
            {
                if (SecondSelectedNetworkId != CurrentSelectedNetworkId)
                {
                    SecondSelectedNetworkId = CurrentSelectedNetworkId;
                    _selectionViewModel.MultiUserUpdateSelection(SelectedObjectIndex, selectionInfo);
                }
            }
        }
    }

    public void ComparingAxis()
    {
        // Builds a clipping configuration for the received axis and hands it to the view model's
        // axis command.
        var compareConfig = BaseCompareClippingConfiguration.CreateCompareMode((CompareAxis) CompareModeIndex);
        _comparingViewModel.CompareAxisCommand(compareConfig);
    }

    public void EnableCompareBox()
    {
        _comparingTool.MultiUserReceivedEnableBounding(IsCompareBoundEnabled);
    }

    public void EnableRevert()
    {
        _comparingTool.InvertPropertyChanged_MultiUser(IsInvertPriorityEnabled);
    }

    /// <summary>
    /// firstTime is forwarded unchanged; InitData passes true.
    /// </summary>
    public void EnableAtoB(bool firstTime)
    {
        _comparingTool.AtoBPropertyChanged_MultiUser(IsAtoBMode, firstTime);
    }

    public void SynchronisationTransform()
    {
        // While no bound box exists the received position is dropped; it is not kept for later.
        if (_comparingTool.ComparingBoundBox != null)
        {
            _comparingTool.ComparingBoundBox.ForcePosition(CompareBoundPosition);
        }
    }
}
}
